/*
 * A planet variant that starts with a zero power entry for the "Local" owner. When co-existed
 * with, it turns on its signal animation and aims its attack direction at the gatekeeper, randomly
 * rotated within ±45 degrees.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using TMPro;

public class NeutronStarController : PlanetController
{
    public override void InitPlanet()
    {
        base.InitPlanet();

        if (photonView.IsMine)
        {
            ownerPowerNumber.Add("Local", 0);
        }
    }

    public override void CoexistFromPlayer(PlayerController actionPlayerController)
    {
        planetAnimator.SetBool("Is_SignalActive", true);
        Quaternion randomRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-45f, 45f));
        attackDirectionObject.transform.right = (randomRotation * (GatekeeperController.instance.transform.position - transform.position));
    }
}
