/*
 * Moves the scout ship along the player's input vector on its owning client. When a character
 * enters its warning range, it hands that character to the player's AI controller as a target and
 * sets the AI animator's found-target flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PathfinderShipController : CharacterController
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        if (!photonView.IsMine)
            return;

        if (isControl)
        {
            ExecuteAction();
        }
    }

    public void ExecuteAction()
    {
        Vector3 moveVector = selfPlayerController.inputVector * speed * Time.deltaTime;
            
        transform.position += moveVector;
    }

    public override void OnWarningRangeTriggerEnter(Collider2D collision)
    {
        if (!photonView.IsMine)
            return;

        if (collision.GetComponent<CharacterController>())
        {
            // Sightings only take effect for players that have an AI controller; otherwise they
            // are ignored.
            if (selfPlayerController.aiController != null)
            {
                selfPlayerController.aiController.targetCharacter = collision.GetComponent<CharacterController>();
                selfPlayerController.aiController.animator.SetBool("Is_foundTargetCharacter", true);
                print("發現目標角色");
            }
        }
    }
}
