using System.Timers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WideExploreController : SkillEntity
{
    public WarningUIController warningUIPrefab;
    public override void Start()
    {
        base.Start();

    }
    private void Update()
    {

    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the owning client reacts, and only to motherships that another client owns.
        if (photonView.IsMine && collision.GetComponent<MothershipController>() && !collision.GetComponent<Photon.Pun.PhotonView>().IsMine)
        {
            var distance = collision.transform.position - transform.position;
            // The marker sits 30% of the screen height from the centre, pointing toward the
            // mothership. On a 1080-pixel-high screen with the mothership due right, that is 324
            // pixels right of centre. A zero offset leaves it at the centre.
            var posFix = Screen.height * 0.3f * Vector3.Normalize(distance);
            var uiPoint = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f) + posFix;
            var warningUIController = Instantiate<WarningUIController>(warningUIPrefab, uiPoint, Quaternion.identity, PlayerController.playerPair[photonView.Owner].selfInterface.transform);
            
            // The distance is truncated, so 12.7 shows as "12ly".
            warningUIController.distanceText.text = ((int)distance.magnitude).ToString() +"ly"; 
        }
    }

}
