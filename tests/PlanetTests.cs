/*
 * Drives a running game through the host's text commands and checks the mothership's flight, the
 * planet panel, coexisting, ownership by power, neutron-star signals, breakdown, planet defence
 * and the management panel. Each test starts a fresh game with Play.Game and often isolates one
 * solid planet with Lone. It then issues click, move, hover and wait commands and reads the fields
 * and panel text that result. Waits let frames run, so each expected value is what the game
 * reaches after those seconds.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

// Flying, planets and their panel, coexisting, breakdown, planet defence, planet management.
public class PlanetTests
{
    /// <summary>
    /// Read afresh on every use; Vector3 is a struct, so assigning it to start keeps a copy that
    /// later movement does not change.
    /// </summary>
    static Vector3 Ship => Play.Me.selfCharacterObject.transform.position;

    /// <summary>A solid planet moved to a quiet corner, so that no other planet or the AI gate takes part.</summary>
    static SolidPlanetController Lone(Host host, float defendArmy)
    {
        // Takes the first solid planet found, whichever that is, and then pins its position rather
        // than relying on where it spawned.
        var planet = Play.All<SolidPlanetController>().First();
        // Every other planet, neutron stars included, is pushed 100 units along x, away from where
        // this planet and the ship are put.
        foreach (var other in Play.All<PlanetController>().Where(p => p != planet)) other.transform.position += new Vector3(100, 0, 0);
        // (-25, -25) keeps the planet away from the gatekeeper, which
        // GameSceneSetsUpMapPlanetsShipAndAIGate expects at the origin.
        planet.transform.position = new Vector3(-25, -25, 0);
        planet.defendArmy = defendArmy;
        // Gives power to "Local", the value ownerPlayer holds while no player owns the planet, as
        // OwnerIsTheMajorityHolderAndTiesGoToTheLater shows.
        planet.ownerPowerNumber["Local"] = 50;
        // Full health, so any damage from the planet's defence during the visit starts from a
        // known value.
        Play.Me.selfCharacterController.hp = Play.Me.selfCharacterController.hpMax;
        // 1.1 s beside the planet is long enough for the ship to find it and, with defence 100, to
        // be fired on.
        Play.Visit(host, planet, 1.1f);
        return planet;
    }

    [Fact]
    public void MoveInputAndJoystickFlyTheMothership()
    {
        var host = Play.Game();
        Vector3 start = Ship;
        host.Execute("move 1 0");
        host.Execute("wait 1");
        host.Execute("move 0 0");
        // One second at full x input is expected to carry the ship 6 units (5 × 1.2), to one
        // decimal place, with y unchanged to three.
        Assert.Equal(start.x + 5 * 1.2f, Ship.x, 1);
        Assert.Equal(start.y, Ship.y, 3);

        start = Ship;
        // Holding the joystick at screen point (200, 300) for 0.8 s is expected to lift the ship 5
        // units; releasing it resets the input vector to zero.
        host.Execute("down Joystick 200 300");
        host.Execute("wait 0.8");
        host.Execute("up");
        Assert.Equal(start.y + 5 * 1.0f, Ship.y, 1);
        Assert.Equal(Vector2.zero, Play.Me.inputVector);

        // With control taken away, a move command must leave the position exactly as it was.
        Play.Me.selfCharacterController.isControl = false;
        start = Ship;
        host.Execute("move 1 0");
        Assert.Equal(start, Ship);
    }

    [Fact]
    public void GatekeeperCameraPansWithinCameraRange()
    {
        var host = Play.Game("JoinTestAsGatekeeper");
        host.Execute("move 1 0");
        host.Execute("wait 0.3");
        // In the gatekeeper role, move pans the client camera instead: 5 units in x after 0.3 s,
        // then it stops at cameraRange.
        Assert.Equal(5, Play.Me.clientCamera.transform.position.x, 1);
        host.Execute("wait 3");
        Assert.Equal(GatekeeperController.instance.cameraRange, Play.Me.clientCamera.transform.position.x, 3);
    }

    [Fact]
    public void FlyingOverPlanetFindsItAndPanelShowsWhatIsInvestigated()
    {
        var host = Play.Game();
        var planet = Lone(host, 100);
        // The visit in Lone has added the planet to the player's list at investigation level 0,
        // with no army of the player's on it, and has put the crosshair on it.
        Assert.Contains(planet, Play.Me.planetControllerList);
        Assert.Equal(0, Play.Me.planetInvestigationLevelPair[planet]);
        Assert.Equal(0f, planet.ownerLeftArmy[PhotonNetwork.LocalPlayer]);
        Assert.Equal(planet.transform.position, Play.Me.selfCharacterController.closedPlanetCrosshair.transform.position);

        host.Execute("click PlanetPanelButton");
        // Before any investigation, the panel hides the hit points and frames the planet red.
        Assert.Contains("PlanetHp: Hp:????/????", Host.Show("PlanetPanel/"));
        Assert.Contains("PlanetFrame: image red", Host.Show("PlanetPanel/"));
        // The first Coexist click reveals the hit points and ATK/DEF, but not yet who dominates
        // the planet.
        host.Execute("click Coexist");
        Assert.Contains("PlanetHp: Hp:100/100", Host.Show("PlanetPanel/"));
        Assert.Contains("ATK/DEF:0/100", Host.Show("PlanetPanel/"));
        Assert.DoesNotContain("Local(", Host.Show("PlanetPanel/"));
        // The second click shows the domination share: 100% for Local, which holds the only power
        // entry.
        host.Execute("click Coexist");
        Assert.Contains("Domination:Local(100%)", Host.Show("PlanetPanel/"));
        var bar = Host.Find("Local").GetComponent<PowerRatioBarShow>();
        host.Execute("hover Local");
        Assert.True(bar.ownerText.enabled);
        Assert.Equal("Local", bar.ownerText.text);

        // Moving 50 units away in both axes loses the planet within 0.2 s. The crosshair check
        // uses == null because Unity makes a destroyed object compare equal to null, which
        // Assert.Null would not see.
        Play.Me.selfCharacterObject.transform.position = new Vector3(25, 25, 0);
        host.Execute("wait 0.2");
        Assert.Null(Play.Me.selfCharacterController.closestPlanet);
        Assert.True(Play.Me.selfCharacterController.closedPlanetCrosshair == null);
    }

    [Fact]
    public void CoexistGivesPowerThenOwnershipCoexistModeAndMetal()
    {
        var host = Play.Game();
        var planet = Lone(host, 0);
        host.Execute("click PlanetPanelButton");
        host.Execute("click Coexist");
        host.Execute("click Coexist");
        // Two clicks only investigate, from level 0 to 2; the third gives the local player 100
        // power against Local's 50.
        Assert.Equal(2, Play.Me.planetInvestigationLevelPair[planet]);
        host.Execute("click Coexist");
        Assert.Equal(100f, planet.ownerPowerNumber[PhotonNetwork.LocalPlayer]);
        host.Execute("wait 1");
        // A second later the larger holder owns the planet, and its name text shows "a", the
        // nickname the test button signs in with.
        Assert.Same(PhotonNetwork.LocalPlayer, planet.ownerPlayer);
        Assert.Equal("a", planet.controllerNameText.text);
        Assert.Contains("PlanetFrame: image green", Host.Show("PlanetPanel/"));

        // An owned planet hands its metal to the player: 2 metal moves from planet to player in
        // two seconds.
        int metal = Play.Me.metalCount, planetMetal = planet.metalCount;
        host.Execute("wait 2");
        Assert.Equal(metal + 2, Play.Me.metalCount);
        Assert.Equal(planetMetal - 2, planet.metalCount);

        // A further click on an owned planet turns coexist mode on without changing power, and the
        // button reads Cancel; clicking again turns it off.
        host.Execute("click Coexist");
        Assert.True(planet.planetAnimator.GetBool("CoexistMode"));
        Assert.Equal(100f, planet.ownerPowerNumber[PhotonNetwork.LocalPlayer]);
        Assert.Contains("Coexist/Label: Cancel", Host.Show("Cancel"));
        host.Execute("click Coexist");
        Assert.False(planet.planetAnimator.GetBool("CoexistMode"));
    }

    [Fact]
    public void OwnerIsTheMajorityHolderAndTiesGoToTheLater()
    {
        var host = Play.Game();
        var planet = Play.All<SolidPlanetController>().First();
        var me = PhotonNetwork.LocalPlayer;
        // Local's power is always entered first. 50 against the player's 100 gives the player; the
        // ties at 50–50 and 0–0 go to the later entry, the player; 100 against 50 keeps Local.
        var cases = new (float local, float mine, object owner)[] { (50, 100, me), (50, 50, me), (100, 50, "Local"), (0, 0, me) };
        foreach (var (local, mine, owner) in cases)
        {
            planet.ownerPowerNumber = new Dictionary<object, float> { ["Local"] = local, [me] = mine };
            planet.UpdatePlanetAttribute();
            Assert.Equal(owner, planet.ownerPlayer);
        }

        // no majority, or no power yet: the planet is nobody's, and a planet that has no owner yet mines for nobody
        foreach (var power in new[] { new Dictionary<object, float> { ["Local"] = 50, [me] = 100, ["AIplayer:0"] = 100 }, new Dictionary<object, float>() })
        {
            // Here the player and AIplayer:0 tie at 100 above Local's 50, and the empty table has
            // no holder; both are expected to leave Local.
            planet.ownerPowerNumber = power;
            planet.UpdatePlanetAttribute();
            Assert.Equal("Local", planet.ownerPlayer);
        }
        // A newly instantiated planet has no owner, so ProduceResource must leave its 10 metal
        // untouched.
        var fresh = PhotonNetwork.Instantiate("Planet", Vector3.zero, Quaternion.identity).GetComponent<PlanetController>();
        fresh.metalCount = 10;
        fresh.ProduceResource();
        Assert.Equal(10, fresh.metalCount);
    }

    [Fact]
    public void NeutronStarCoexistTurnsItsSignalTowardTheGate()
    {
        var host = Play.Game();
        var star = PhotonNetwork.Instantiate("NeutronStar", new Vector3(12, -7, 0), Quaternion.identity).GetComponent<NeutronStarController>();
        // A tenth of a second lets the new star start before coexist is called on it directly,
        // without the panel.
        host.Execute("wait 0.1");
        star.CoexistFromPlayer(Play.Me);
        Assert.True(star.planetAnimator.GetBool("Is_SignalActive"));
        // Only x and y are compared. A dot product of at least 0.70 between the unit signal
        // direction and the unit direction to the gate means they differ by about 46 degrees at
        // most.
        Vector3 toGate = (GatekeeperController.instance.transform.position - star.transform.position).normalized;
        Vector3 signal = star.attackDirectionObject.transform.right;
        Assert.True(signal.x * toGate.x + signal.y * toGate.y >= 0.70f);
    }

    [Fact]
    public void BreakdownCostsFiveMetalFightsThenDrainsAndDestroysThePlanet()
    {
        var host = Play.Game();
        var planet = Lone(host, 100);
        host.Execute("click PlanetPanelButton");
        // Four metal is one short of the five-metal cost, so the click must change nothing.
        Play.Me.metalCount = 4;
        host.Execute("click Breakdown");
        Assert.Equal(4, Play.Me.metalCount);
        Assert.Empty(planet.ownerBreakdownSpeed);

        Play.Me.metalCount = 5;
        // Five metal pays and starts a breakdown at speed 10 for the local player.
        host.Execute("click Breakdown");
        Assert.Equal(0, Play.Me.metalCount);
        Assert.Equal(10, planet.ownerBreakdownSpeed[PhotonNetwork.LocalPlayer]);
        host.Execute("wait 1");
        // After a second, the defence and the player's army have worn each other down to between
        // 80 and 95.
        Assert.InRange(planet.defendArmy, 80, 95);
        Assert.InRange(planet.ownerLeftArmy[PhotonNetwork.LocalPlayer], 80, 95);
        Play.Me.metalCount = 5;
        host.Execute("click Breakdown"); // a second army, so that the defence surely falls
        // The second army adds 100 to what is left.
        Assert.InRange(planet.ownerLeftArmy[PhotonNetwork.LocalPlayer], 180, 195);

        // Raised hit points keep the ship alive through 40 s of the planet's fire. By then the
        // planet is destroyed, and 100 to 110 metal has been gained from the 0 left after paying.
        Play.Me.selfCharacterController.hp = 1000;
        host.Execute("wait 40");
        Assert.True(planet == null);
        Assert.InRange(Play.Me.metalCount, 100, 110);
    }

    [Fact]
    public void PlanetShootsEnemyShipUntilItIsDestroyed()
    {
        var host = Play.Game();
        var planet = Lone(host, 100);
        var ship = Play.Me.selfCharacterController;
        host.Execute("wait 1");
        // With defence 100, the planet targets the visiting ship and enters defend mode. Within a
        // second it brings the ship down to 7–9 hit points, and nine seconds more destroy it.
        Assert.Same(ship.gameObject, planet.defendTarget);
        Assert.True(planet.planetAnimator.GetBool("DefendMode"));
        Assert.InRange(ship.hp, 7, 9);
        host.Execute("wait 9");
        Assert.True(ship == null);
    }

    [Fact]
    public void ManagementPanelColoursUnitsAndMiningUpgradeRaisesMiningSpeed()
    {
        var host = Play.Game();
        // The first three solid planets are each stripped of defence and Local power, then visited
        // briefly so that the player has found them.
        var planets = Play.All<SolidPlanetController>().Take(3).ToList();
        foreach (var planet in planets)
        {
            planet.defendArmy = 0;
            planet.ownerPowerNumber["Local"] = 0;
            Play.Visit(host, planet, 0.1f);
        }
        // Defence is restored only on the second planet, after its visit, and only the first
        // planet is then coexisted into ownership.
        planets[1].defendArmy = 100;
        Play.Me.targetPlanet = planets[0];
        host.Execute("click PlanetPanelButton");
        host.Execute("click Coexist");
        host.Execute("click Coexist");
        host.Execute("click Coexist");
        host.Execute("wait 1");

        host.Execute("click ManagementPanelButton");
        var units = Play.Me.planetManagementUnitList;
        // Units are expected green for the owned planet, red for the defended one and blue for the
        // remaining one.
        Assert.Equal(new[] { Color.green, Color.red, Color.blue }, planets.Select(p => units.Single(u => u.selfPlanetController == p).planetIconbackground.color));
        var own = units.Single(u => u.selfPlanetController == planets[0]);
        Assert.Equal(planets[0].planetID.ToString(), own.planetNameText.text);
        // The defended, unowned planet offers no building buttons; clicking the owned planet's
        // first building button is expected to raise its miningSpeed to 2.
        Assert.Equal(0, units.Single(u => u.selfPlanetController == planets[1]).buildingFrame.transform.childCount);
        host.Execute("click " + own.buildingFrame.transform.GetChild(0).name);
        Assert.Equal(2, planets[0].miningSpeed);
    }
}
