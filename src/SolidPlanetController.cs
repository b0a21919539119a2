/*
 * A planet type whose owning client rolls its starting state, then wears down defenders and
 * attackers on each attribute update. Players spend metal to join an assault (BreakdownFromPlayer)
 * or add power to the planet (CoexistFromPlayer). Each changed dictionary is broadcast to all
 * clients through Tool.RpcUploadInfo with the key that names it. BreakdownMode on the animator
 * marks the planet as fallen and blocks further assault purchases.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SolidPlanetController : PlanetController
{
    public override void InitPlanet()
    {
        base.InitPlanet();
        if (photonView.IsMine)
        {
            // Range(0, 100) on ints yields 0..99, so the 51 values from 0 to 50 give a 51% chance
            // of starting with 50 local power and 100 defenders.
            if (UnityEngine.Random.Range(0, 100) <= 50)
            {
                ownerPowerNumber.Add("Local", 50);
                defendArmy = 100;
            }
            else
            {
                ownerPowerNumber.Add("Local", 0);
            }
        }
    }

    public override void UpdatePlanetAttribute()
    {
        base.UpdatePlanetAttribute();
        if (photonView.IsMine)
        {
            // Only players that have started an assault have a speed entry, and
            // BreakdownFromPlayer fills both dictionaries for each such player.
            foreach (var key in ownerBreakdownSpeed.Keys)
            {
                if (ownerLeftArmy[key]>0)
                {
                    // The multiplier grows with the attacker-to-defender ratio: 200 vs 100 gives n
                    // = 1.3, so defenders lose 6.5–13 and attackers 3.8–7.7; 50 vs 100 gives n =
                    // 0.85. With zero defenders the float division is infinite, and the clamp caps
                    // n at 100.
                    float n = Mathf.Clamp(1 + (ownerLeftArmy[key]/defendArmy-1)*0.3f, 0, 100);
                    defendArmy = (int)Mathf.Clamp(defendArmy - UnityEngine.Random.Range(5f, 10f) * n, 0, 100000);
                    ownerLeftArmy[key] = Mathf.Clamp(ownerLeftArmy[key] - UnityEngine.Random.Range(5f, 10f) / n, 0, 100000);
                    // Once defenders are gone the planet enters breakdown, which blocks new
                    // assaults and owner coexist toggling.
                    if (defendArmy <= 0)
                    {
                        planetAnimator.SetBool("BreakdownMode", true);
                    }
                }
            }
        }
    }

    public override void BreakdownFromPlayer(PlayerController actionPlayerController)
    {
        // Each assault costs 5 metal and adds 100 army to that player; it is refused once the
        // planet is in breakdown.
        if (!planetAnimator.GetBool("BreakdownMode") && actionPlayerController.metalCount>=5)
        {
            actionPlayerController.metalCount -= 5;
            ownerLeftArmy[actionPlayerController.selfPlayer] = ownerLeftArmy.ContainsKey(actionPlayerController.selfPlayer) ? ownerLeftArmy[actionPlayerController.selfPlayer] + 100 : 100;
            Tool.RpcUploadInfo(photonView, "RpcPlanetPropertiesChange", "ownerLeftArmy", ownerLeftArmy);
            // A player's first assault sets the speed to 10; later assaults keep the existing
            // speed.
            ownerBreakdownSpeed[actionPlayerController.selfPlayer] = ownerBreakdownSpeed.ContainsKey(actionPlayerController.selfPlayer) ? ownerBreakdownSpeed[actionPlayerController.selfPlayer] : 10;
            Tool.RpcUploadInfo(photonView, "RpcPlanetPropertiesChange", "ownerBreakdownSpeed", ownerBreakdownSpeed);
            
        }
    }

    public override void CoexistFromPlayer(PlayerController actionPlayerController)
    {

        // The owner toggles coexist mode, which can only turn on outside breakdown; during
        // breakdown the toggle forces it off.
        if (ownerPlayer == actionPlayerController.selfPlayer)
        {
            planetAnimator.SetBool("CoexistMode", !planetAnimator.GetBool("BreakdownMode") && !planetAnimator.GetBool("CoexistMode"));
        }
        else
        {
            if (!planetAnimator.GetBool("CoexistMode"))
            {
                // Other players add 100 power for each action, but only while coexist mode is off.
                ownerPowerNumber[actionPlayerController.selfPlayer] = ownerPowerNumber.ContainsKey(actionPlayerController.selfPlayer) ? ownerPowerNumber[actionPlayerController.selfPlayer] + 100 : 100;
                Tool.RpcUploadInfo(photonView, "RpcPlanetPropertiesChange", "ownerPowerNumber", ownerPowerNumber);
            }
        }
    }
}
