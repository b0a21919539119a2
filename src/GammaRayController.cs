/*
 * Damage logic for a gamma ray entity that runs only on its owning client. Enemy characters that
 * overlap the trigger join a target list and leave it on exit. At most once per rayDamageInterval,
 * each listed target is sent an Hp change to one below its current hp.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class GammaRayController : SkillEntity
{

    public float rayDamageInterval;
    /// <summary>
    /// This is the time of the next allowed damage tick. Starting at 0 lets the first tick happen
    /// at the first Character contact.
    /// </summary>
    private float nextRayDamageTime;
    List<CharacterController> targetCharacterControllerList = new List<CharacterController>();

    public override void Start()
    {
        base.Start();
        
    }



    public void OnTriggerEnter2D(Collider2D collision)
    {

    }

    public void OnTriggerStay2D(Collider2D collision)
    {
        if (!photonView.IsMine)
            return;
        
        if (collision.tag == "Character")
        {

            if (collision.GetComponent<CharacterController>().selfPlayer != selfPlayer)
            {
                if (!targetCharacterControllerList.Contains(collision.GetComponent<CharacterController>()))
                {
                    targetCharacterControllerList.Add(collision.GetComponent<CharacterController>());
                }

            }
            // One timer is shared by all targets and is checked only while a Character overlaps.
            // For example, with an interval of 0.5 and contact at time 2.0, it ticks at 2.0 and
            // then no sooner than 2.5.
            if (Time.time >= nextRayDamageTime)
            {
                nextRayDamageTime = Time.time + rayDamageInterval;
                foreach (CharacterController characterController in targetCharacterControllerList)
                {
                    Tool.RpcUploadInfo(characterController.photonView, "RpcCharacterChange", "Hp", characterController.hp-1);
                }
                
            }
        }
    }
    public void OnTriggerExit2D(Collider2D collision)
    {

        if (!photonView.IsMine)
            return;
        
        if (collision.tag == "Character")
        {

            CharacterController thisCharacterController = collision.GetComponent<CharacterController>();

            if (thisCharacterController.selfPlayer != selfPlayer)
            {
                // Removing a character that is not in the list does nothing, because List.Remove
                // just returns false.
                targetCharacterControllerList.Remove(thisCharacterController);
            }


        }


    }

}
