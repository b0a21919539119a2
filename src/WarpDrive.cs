/*
 * A charge-and-release jump skill. While the button is held, the jump distance grows at the skill
 * level per second. On release a coroutine moves the character along the aim direction in
 * jumpInterval equal steps. Before each step it spawns a networked shadow and sends that shadow
 * its player and sprite name.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class WarpDrive : SkillTemplate
{
    public float jumpDistance = 0;
    public int jumpInterval;
    public override void Start()
    {
        base.Start();

    }

    // Update is called once per frame
    public void Update()
    {
        if (isPress)
        {
            // For example, at level 2 a 1.5-second hold charges 3 units.
            jumpDistance += Time.deltaTime * level;
        }
    }

    public override void OnPointerDownSkill()
    {
        base.OnPointerDownSkill();
        // Each new press starts the charge from zero.
        jumpDistance = 0;

    }

    public override void OnDragSkill()
    {
        base.OnDragSkill();

    }
    public override void OnPointerUpSkill()
    {
        base.OnPointerUpSkill();
        StartCoroutine(Jump(0.1f));


    }

    IEnumerator Jump(float time)
    {
        // With jumpInterval 0 the loop never runs, so no division by zero happens. With distance 3
        // and interval 5 the character makes five 0.6-unit steps 0.1 s apart.
        for (int i = 0; i < jumpInterval; i++)
        {
            // The shadow is placed at the position before the step, leaving a trail behind the
            // character.
            WarpShadowController warpShadowController = PhotonNetwork.Instantiate("WarpShadow", selfPlayerController.selfCharacterObject.transform.position, Quaternion.identity, 0).GetComponent<WarpShadowController>();
            selfPlayerController.selfCharacterObject.transform.position +=  attackDirectionObject.transform.right * jumpDistance / jumpInterval;
            Tool.RpcUploadInfo(warpShadowController.photonView, "RpcCharacterChange", "SelfPlayer", selfPlayerController.selfPlayer);
            Tool.RpcUploadInfo(warpShadowController.photonView, "RpcCharacterChange", "SpriteName", selfPlayerController.selfCharacterController.GetComponent<SpriteRenderer>().sprite.name);
            yield return new WaitForSeconds(time);
        }
    }
    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Shows the level in red as an HTML colour tag inside the description.
        descriptionString = string.Format("躍遷移動\n充力後移動至最遠<color=#{0}>{1}</color>的距離", ColorUtility.ToHtmlStringRGB(Color.red), level);
        base.OnPointerEnter(eventData);

    }
    
}
