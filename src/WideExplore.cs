/*
 * A scouting skill. On Start it spawns a networked WideExploreCircle at the character and tells it
 * which player owns it. Each release triggers the circle's WideExploreStart animation.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class WideExplore : SkillTemplate
{
    public override void Start()
    {
        base.Start();
        // The entity is created once, on Start, and is then reused by every later release.
        skillEntity = Photon.Pun.PhotonNetwork.Instantiate("WideExploreCircle", selfPlayerController.selfCharacterObject.transform.position, Quaternion.identity, 0).GetComponent<SkillEntity>();
        Tool.RpcUploadInfo(skillEntity.photonView, "RpcSkillEntityChange", "SelfPlayer", selfPlayerController.selfPlayer);

    }

    public override void OnPointerDownSkill()
    {
        base.OnPointerDownSkill();

    }

    public override void OnDragSkill()
    {
        base.OnDragSkill();

    }
    public override void OnPointerUpSkill()
    {
        base.OnPointerUpSkill();
        skillEntity.GetComponent<Animator>().SetTrigger("WideExploreStart");


    }
}
