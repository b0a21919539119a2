/*
 * Moves the player's main ship on its owning client and removes it across the network once its hit
 * points reach zero. Each frame, while control is enabled, the ship moves along the player's input
 * vector. While the ship stays inside planet triggers, it tracks the closest one and marks it with
 * a local crosshair. Leaving a planet clears that choice and asks the player controller to refresh
 * its data. A coroutine can also replace a networked warp shadow every 0.3 seconds, passing on the
 * owner and the current sprite name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Photon.Pun;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MothershipController : CharacterController
{
    public WarpShadowController mothershipWarpShadow;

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
        // Scaling by frame time keeps the distance per second the same at any frame rate. For
        // example, input (1,0) at speed 5 with a 0.02 s frame moves 0.1 units.
        Vector3 moveVector = selfPlayerController.inputVector * speed * Time.deltaTime;

        transform.position += moveVector;
    }
    public void OnCollisionEnter2D(Collision2D collision)
    {
        // No damage is applied here; it only checks whether hp has already dropped to zero or
        // below.
        if (photonView.IsMine && hp <= 0)
        {
            ShipDeath();
        }
    }

    public void ShipDeath()
    {
        PhotonNetwork.Destroy(gameObject);
    }

    /// <summary>
    /// The loop never ends on its own. Each pass destroys the previous shadow before spawning the
    /// next at the player's character object, which may differ from this ship.
    /// </summary>
    IEnumerator MoveSpawnWarpShadow()
    {
        while (true)
        {
            if (mothershipWarpShadow != null)
                PhotonNetwork.Destroy(mothershipWarpShadow.gameObject);

            GameObject mothershipWarpShadow_clone = PhotonNetwork.Instantiate("WarpShadow", selfPlayerController.selfCharacterObject.transform.position, Quaternion.identity);
            mothershipWarpShadow = mothershipWarpShadow_clone.GetComponent<WarpShadowController>();
            Tool.RpcUploadInfo(mothershipWarpShadow.photonView, "RpcCharacterChange", "SelfPlayer", selfPlayer);
            Tool.RpcUploadInfo(mothershipWarpShadow.photonView, "RpcCharacterChange", "SpriteName", GetComponent<SpriteRenderer>().sprite.name);
            yield return new WaitForSeconds(0.3f);
        }
    }
    public override void OnTriggerStay2D(Collider2D collision)
    {
        if (!photonView.IsMine)
            return;

        base.OnTriggerStay2D(collision);

        if (collision.tag == "Planet")
        {
            if (!closedPlanetList.Contains(collision.GetComponent<PlanetController>()))
            { closedPlanetList.Add(collision.GetComponent<PlanetController>()); }
            // The first planet seen becomes the closest. Later ones replace it only if
            // Tool.ClosestObject returns them, and the crosshair is rebuilt at the new planet each
            // time.
            if (closestPlanet == null)
            {
                closestPlanet = collision.GetComponent<PlanetController>();
                Destroy(closedPlanetCrosshair);
                closedPlanetCrosshair = Instantiate(crosshairPrefab, collision.transform.position, Quaternion.identity);
            }
            else
            {
                if (Tool.ClosestObject(gameObject, closestPlanet.gameObject, collision.gameObject) == collision.gameObject)
                {
                    closestPlanet = collision.GetComponent<PlanetController>();
                    Destroy(closedPlanetCrosshair);
                    closedPlanetCrosshair = Instantiate(crosshairPrefab, collision.transform.position, Quaternion.identity);
                }
            }
        }

        // Checking death here as well means damage taken while sitting inside a trigger still ends
        // the ship.
        if (hp <= 0)
        {
            ShipDeath();
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (!photonView.IsMine)
            return;

        // Leaving any planet clears the target even if another planet still overlaps; that one is
        // picked again on the next stay call.
        if (collision.tag == "Planet")
        {
            Destroy(closedPlanetCrosshair);
            closestPlanet = null;
            selfPlayerController.RefreshData();
        }
    }
}
