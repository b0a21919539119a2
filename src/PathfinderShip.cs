/*
 * A skill that toggles the player between their own character and a networked scout ship. The
 * first use pays the metal cost, spawns the ship and switches the player's active controller to
 * it, and its camera too on the human path, while saving the originals. The next use destroys the
 * ship and restores what was saved. The AI path also picks a random heading and returns on its own
 * after a delay of level seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Photon.Pun;
public class PathfinderShip : SkillTemplate
{
    public Camera originalPlayerCamera;

    /// <summary>
    /// A non-null value marks that the ship is currently out, so the next use takes the restore
    /// branch.
    /// </summary>
    public CharacterController originalCharacterController;

    public Vector3 arrivedPosition;
    public override void OnPointerUpSkill()
    {
        base.OnPointerUpSkill();
        selfPlayerController.clientCamera.enabled = false;
        // Control and camera are turned off during the swap and turned back on for whichever
        // controller is active at the end. If metal is short, the original is simply re-enabled.
        selfPlayerController.selfCharacterController.isControl = false;
        if (originalCharacterController == null)
        {
            if (selfPlayerController.metalCount >= metalCost)
            {
                selfPlayerController.metalCount -= metalCost;
                GameObject pathfinderShip_clone = PhotonNetwork.Instantiate("PathfinderShip", selfPlayerController.selfCharacterObject.transform.position, Quaternion.identity);
                PathfinderShipController cloneShipController = pathfinderShip_clone.GetComponent<PathfinderShipController>();
                Tool.RpcUploadInfo(cloneShipController.photonView, "RpcCharacterChange", "SelfPlayer", selfPlayerController.selfPlayer);

                originalPlayerCamera = selfPlayerController.clientCamera;
                selfPlayerController.clientCamera = cloneShipController.characterCamera;
                originalCharacterController = selfPlayerController.selfCharacterController;
                selfPlayerController.selfCharacterController = cloneShipController;
            }
        }
        else
        { 
            // At this point the active controller is the ship, so this destroys the ship before
            // the player is pointed back at the saved objects.
            PhotonNetwork.Destroy(selfPlayerController.selfCharacterController.gameObject);
            selfPlayerController.clientCamera = originalPlayerCamera;
            originalPlayerCamera = null;
            selfPlayerController.selfCharacterController = originalCharacterController;
            originalCharacterController = null;
        }
        selfPlayerController.clientCamera.enabled = true;
        selfPlayerController.selfCharacterController.isControl = true;
    }

    public override void OnAIPointerUpSkill()
    {
        selfPlayerController.selfCharacterController.isControl = false;
        if (originalCharacterController == null)
        {
            if (selfPlayerController.metalCount >= metalCost)
            {
                selfPlayerController.metalCount -= metalCost;
                GameObject pathfinderShip_clone = PhotonNetwork.Instantiate("PathfinderShip", selfPlayerController.selfCharacterObject.transform.position, Quaternion.identity);
                PathfinderShipController cloneShipController = pathfinderShip_clone.GetComponent<PathfinderShipController>();
                Tool.RpcUploadInfo(cloneShipController.photonView, "RpcCharacterChange", "SelfPlayer", selfPlayerController.selfPlayer);

                originalCharacterController = selfPlayerController.selfCharacterController;
                selfPlayerController.selfCharacterController = cloneShipController;

                // A random unit heading, e.g. (0.6, 0.8), keeps the ship moving, since the ship
                // controller moves by inputVector each frame.
                selfPlayerController.inputVector = UnityEngine.Random.insideUnitCircle.normalized;
                // The level is used as seconds. After that delay the coroutine calls this method
                // again, which now takes the restore branch.
                StartCoroutine(ReturnAfterDelay(level));
            }
        }
        else
        {
            PhotonNetwork.Destroy(selfPlayerController.selfCharacterController.gameObject);
            selfPlayerController.selfCharacterController = originalCharacterController;
            originalCharacterController = null;
            // Zeroing the input stops the restored character from carrying on in the random
            // heading.
            selfPlayerController.inputVector = Vector2.zero;
        }
        selfPlayerController.selfCharacterController.isControl = true;
    }

    IEnumerator ReturnAfterDelay(float time)
    {
        yield return new WaitForSeconds(time);
        OnAIPointerUpSkill();
    }
}
