/*
 * A skill that, on Start, creates a networked gamma ray entity at the ship's position, gives it
 * the owner and scales it by level. A player release or an AI call fires the entity's animator
 * trigger and deducts metalCost, but only when enough metal is held.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public class GammaRay : SkillTemplate
{

    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        
        skillEntity = PhotonNetwork.Instantiate("GammaRay", selfPlayerController.selfCharacterObject.transform.position, Quaternion.identity).GetComponent<SkillEntity>();

        Tool.RpcUploadInfo(skillEntity.photonView, "RpcSkillEntityChange", "SelfPlayer", selfPlayerController.selfPlayer);

        // Scale is multiplied by level, so level 3 triples the ray's size on every axis.
        skillEntity.transform.localScale *= level;


    }
    
    public override void OnPointerUpSkill()
    {
        base.OnPointerUpSkill();
        if (selfPlayerController.metalCount >= metalCost)
        {
            skillEntity.GetComponent<Animator>().SetTrigger("GammaRayStart");
            selfPlayerController.metalCount-=metalCost;
        }

    }
    public override void OnAIPointerUpSkill()
    {
        if (selfPlayerController.metalCount >= metalCost)
        {
            // The AI aims along the normalized direction from its ship to the target, so the
            // distance to the target does not change the vector's length.
            attackVector = (selfPlayerController.aiController.targetCharacter.transform.position - selfPlayerController.selfCharacterObject.transform.position).normalized;
            attackDirectionObject.transform.right = attackVector;
            skillEntity.GetComponent<Animator>().SetTrigger("GammaRayStart");

            selfPlayerController.metalCount -= metalCost;
        }

    }

}
