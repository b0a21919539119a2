/*
 * Base networked ship character. On Start it looks up its PlayerController in the static
 * playerPair map by selfPlayer, reparents itself under it, fills hp and shows the owner's name in
 * the owner's colour. Each frame it redraws the hp text and scales the hp bar by hp/hpMax. The
 * owning client registers each newly touched planet with its player and broadcasts that planet's
 * ownerLeftArmy. hp is streamed from the owner to other clients, and RpcCharacterChange applies
 * keyed updates. The warning-range methods are empty virtuals for subclasses, called by
 * CharacterWarningRangeController.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterController : MonoBehaviourPunCallbacks, IPunObservable
{
    public object selfPlayer;
    public PlayerController selfPlayerController;
    public PlanetController closestPlanet;
    public GameObject attackDirectionObject;
    public GameObject attackArrowObject;
    public GameObject crosshairPrefab;
    public GameObject closedPlanetCrosshair;
    public float speed;
    public float hp;
    public float hpMax;
    public bool isControl;


    public TextMeshPro nameText;
    public TextMeshPro hpText;
    public GameObject hpBar;
    public Animator characterAnimator;
    public Camera characterCamera;

    public List<PlanetController> closedPlanetList;

    // Start is called before the first frame update
    protected virtual void Start()
    {
        // selfPlayer must already be set, through RpcCharacterChange, and present as a key in
        // playerPair for this lookup to find the owner.
        selfPlayerController = PlayerController.playerPair[selfPlayer];
        transform.parent = selfPlayerController.transform;

        hp = hpMax;

        nameText.color = selfPlayerController.powerColor;
        // Human owners show their Photon nickname. AI owners carry a string label such as
        // "AIplayer:0", which is shown unchanged.
        nameText.text = selfPlayer is Player ? ((Player)selfPlayer).NickName : (string)selfPlayer;

    }

    // Update is called once per frame
    protected virtual void Update()
    {
        hpText.text = "Hp:" + hp.ToString() + "/" + hpMax.ToString();
        // Example: hp 3 of hpMax 10 scales the bar to 0.3 on x. An hpMax of zero makes the float
        // division give infinity or NaN.
        hpBar.transform.localScale = new Vector3(hp / hpMax, 1, 1);
    }
    public virtual void OnWarningRangeTriggerEnter(Collider2D collision)
    { }
    public virtual void OnWarningRangeTriggerStay(Collider2D collision)
    { }
    public virtual void OnWarningRangeTriggerExit(Collider2D collision)
    { }
    public virtual void OnTriggerStay2D(Collider2D collision)
    {

        if (!photonView.IsMine)
        { return; }
        // OnTriggerStay2D fires every physics step while the two overlap, so the Contains check
        // keeps each planet registered only once per player.
        if (collision.tag == "Planet" && !selfPlayerController.planetControllerList.Contains(collision.GetComponent<PlanetController>()))
        {
            selfPlayerController.planetControllerList.Add(collision.GetComponent<PlanetController>());
            // A newly found planet starts at investigation level 0 and with 0 of this owner's army
            // left on it.
            selfPlayerController.planetInvestigationLevelPair[collision.GetComponent<PlanetController>()] = 0;
            selfPlayerController.planetControllerList[selfPlayerController.planetControllerList.Count - 1].ownerLeftArmy[selfPlayer] = 0;

            // The whole ownerLeftArmy map is sent, so other clients receive this owner's new
            // entry.
            Tool.RpcUploadInfo(collision.GetComponent<PlanetController>().photonView, "RpcPlanetPropertiesChange", "ownerLeftArmy", collision.GetComponent<PlanetController>().ownerLeftArmy);

        }
    }

    public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {

        if (stream.IsWriting)
        {

            // Only hp is synchronised continuously; the other properties travel through
            // RpcCharacterChange.
            stream.SendNext(hp);
            
        }
        else
        {

            hp = (float)stream.ReceiveNext();
            
        }
    }
    [PunRPC]
    public virtual void  RpcCharacterChange(ExitGames.Client.Photon.Hashtable changedProps)
    {
        // A missing key keeps the current value, so one call can update any subset of Hp,
        // SelfPlayer and SpriteName.
        hp = changedProps.ContainsKey("Hp") ? (float)changedProps["Hp"] : hp;

        selfPlayer = changedProps.ContainsKey("SelfPlayer") ? changedProps["SelfPlayer"] : selfPlayer;
        if (changedProps.ContainsKey("SpriteName"))
        {
            // Sprites load by name from the Image folder under Resources; for example, SpriteName
            // "Ship" loads "Image/Ship".
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Image/" + (string)changedProps["SpriteName"]);
        }
        
       
    }
}
