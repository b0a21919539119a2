/*
 * Each test builds a fresh game through Host, drives it with text commands ("wait", "click",
 * "remote", "down", "drag", "up") and checks the gatekeeper's gate, the computer player's AI and
 * remote players' copies. The gate tests cover repair on contact, the open animation, the close
 * countdown and the winner list. The AI tests check the pathfinder ship, that each shot costs
 * metal and where it aims, and that skills are refused without metal. The remote tests check who
 * owns each copy, the railgun's damage and that written fields survive Photon send ticks. Every
 * test relies on shared static state: PlayerController.playerPair, GatekeeperController.instance
 * and PhotonNetwork's player list.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class GateTests
{
    /// <summary>
    /// The computer player is looked up under the fixed key "AIplayer:0", the same name the
    /// pathfinder ship reports as its selfPlayer.
    /// </summary>
    static PlayerController AI => PlayerController.playerPair["AIplayer:0"];

    /// <summary>
    /// Debug.logger is swapped for a delegate that appends to the list; the finally block restores
    /// the old logger even if run throws, so later tests do not keep writing into this list.
    /// </summary>
    static List<string> Logged(System.Action run)
    {
        var (lines, saved) = (new List<string>(), Debug.logger);
        try { Debug.logger = lines.Add; run(); } finally { Debug.logger = saved; }
        return lines;
    }

    /// <summary>
    /// Planets are moved first because a planet near the spawn point could damage bob before the
    /// test looks at him; Single throws unless exactly one room player is named "bob".
    /// </summary>
    static PlayerController Bob(Host host, string at = "5 5")
    {
        foreach (var planet in Play.All<PlanetController>()) planet.transform.position += new Vector3(1000, 0, 0); // none shoots bob
        host.Execute("remote bob " + at);
        return PlayerController.playerPair[PhotonNetwork.PlayerList.Single(p => p.NickName == "bob")];
    }

    // A ship touching the closed gate repairs it; it opens, counts down, names who is near
    [Fact]
    public void TouchingGateRepairsItOpensItAndNamesWinners()
    {
        var host = Play.Game();
        var gate = GatekeeperController.instance;
        host.Execute("wait 1"); // the AI's pathfinder has gone
        host.Execute("remote bob -3 3"); // a ray aimed at bob misses us
        foreach (var planet in Play.All<PlanetController>()) planet.transform.position += new Vector3(1000, 0, 0);
        // With hp at zero the gate is closed; putting our ship at (1.5, 0, 0) is the contact that
        // starts the repair, and after one second hp must lie between 10 and 20, so the repair is
        // gradual.
        gate.hp = 0;
        Play.Me.selfCharacterObject.transform.position = new Vector3(1.5f, 0, 0);
        host.Execute("wait 1");
        Assert.InRange(gate.hp, 10, 20);

        var notices = new List<string>();
        // At most 600 steps of 0.05 s, which is 30 s of game time. The loop stops once a notice
        // starts with the winner header, and it records each new notice text once, skipping blanks
        // and repeats.
        for (int i = 0; i < 600 && !notices.Any(n => n.StartsWith("獲勝者")); i++)
        {
            host.Execute("wait 0.05");
            string text = Play.Me.noticeText.text;
            if (text != "" && notices.LastOrDefault() != text) notices.Add(text);
            // While the first notice is still showing, the gate's animator must already report
            // Is_open.
            if (notices.Count == 1 && text == notices[0]) Assert.True(gate.characterAnimator.GetBool("Is_open"));
        }
        Assert.Equal(gate.hpMax, gate.hp);
        // Range(0, 11) reversed yields 10, 9, ... 0, so the first 11 notices must be eleven
        // countdown texts, from 10 seconds down to 0.
        var countdown = Enumerable.Range(0, 11).Reverse().Select(n => "宇宙橋將於" + n + "秒後關閉");
        Assert.Equal(countdown, notices.Take(11));
        // The winner text ends in a newline, so it is trimmed before splitting, which avoids an
        // empty last line; the names are sorted because this test does not fix their order.
        var lines = notices.Last().TrimEnd('\n').Split('\n');
        Assert.Equal("獲勝者:", lines[0]);
        Assert.Equal(new[] { "玩家:a", "玩家:bob" }, lines.Skip(1).OrderBy(l => l));
        Assert.Contains("獲勝者:", Host.Show("Notice"));
    }

    // A winner line per Photon player ("玩家:") or computer ("電腦:"), in order, once each
    [Fact]
    public void WinnerTextNamesPlayersAndComputersOnce()
    {
        var host = Play.Game();
        var gate = GatekeeperController.instance;
        host.Execute("wait 1");
        var bob = PhotonNetwork.AddRemotePlayer("bob");
        // Names are put on closePlayerList directly: a Photon player and a computer name with no
        // player behind it.
        gate.closePlayerList.Add(bob);
        gate.closePlayerList.Add("AIplayer:9");
        gate.hp = gate.hpMax - 10;
        Play.Me.selfCharacterObject.transform.position = new Vector3(1.5f, 0, 0);
        // Twelve seconds covers the countdown; the expected text shows the listed names first, in
        // the order added, with the local player "a", who stands near the gate, last, each once.
        host.Execute("wait 12");
        Assert.Equal("獲勝者:\n玩家:bob\n電腦:AIplayer:9\n玩家:a\n", Play.Me.noticeText.text);
    }

    // The AI's pathfinder explores, finds a ship near the gate, the gamma ray fires at it
    [Fact]
    public void AIExploresFindsShipAndShootsIt()
    {
        // A fixed seed for the stub's Random makes the pathfinder's exploration repeat from run to
        // run.
        Random.source = new System.Random(7);
        var host = new Host();
        host.Execute("click JoinTestAsMothership");
        while (Engine.sceneName != "GameScene") host.Execute("wait 0.05");
        host.Execute("wait 0.05");
        var me = Play.Me.selfCharacterController;
        me.transform.position = new Vector3(0, 4, 0);
        while (Play.All<PathfinderShipController>().Length == 0) host.Execute("wait 0.05");
        var gate = GatekeeperController.instance;
        var ship = Play.All<PathfinderShipController>().Single();
        Assert.Equal("AIplayer:0", ship.selfPlayer);
        Assert.Same(ship, AI.selfCharacterController);

        // 150 steps of 0.05 s give 7.5 s; a step counts as a shot only when the AI's metal
        // changed.
        int metal = AI.metalCount, shots = 0;
        for (int i = 0; i < 150; i++)
        {
            host.Execute("wait 0.05");
            if (AI.metalCount == metal) continue;
            // Each shot costs exactly 10 metal, and must target our ship from the gate: the attack
            // direction's right vector must lie within 0.05 of the unit vector from the gate to
            // our ship.
            Assert.Equal(metal - 10, AI.metalCount);
            metal = AI.metalCount;
            shots++;
            Assert.Same(me, AI.aiController.targetCharacter);
            Assert.True(AI.aiController.animator.GetBool("Is_foundTargetCharacter"));
            var aim = (me.transform.position - gate.transform.position).normalized;
            var right = gate.attackDirectionObject.transform.right;
            Assert.True((right - aim).magnitude < 0.05f, $"shot {shots} aims {right}, not {aim}");
        }
        Assert.True(shots >= 2);
        Assert.True(me.hp < me.hpMax);
        // A ship still present but over 10 units from the origin has gone out; one second later it
        // is destroyed (Unity's null check), and the AI controls the gate again.
        Assert.True(ship != null && ship.transform.position.magnitude > 10);
        host.Execute("wait 1");
        Assert.True(ship == null);
        Assert.Same(gate, AI.selfCharacterController);
    }

    // Skills cost metal; AIWarning aims from the gate even while the pathfinder is away
    [Fact]
    public void AISkillsAimFromGateAndNeedMetal()
    {
        var host = Play.Game();
        var gate = GatekeeperController.instance;
        host.Execute("wait 2");
        Assert.IsType<PathfinderShipController>(AI.selfCharacterController);
        var me = Play.Me.selfCharacterController;
        me.transform.position = new Vector3(0, -4, 0);
        AI.aiController.targetCharacter = me;
        // With 15 metal one AIWarning costs 10, leaving 5; the second call, with 5, must cost
        // nothing and so cannot fire.
        AI.metalCount = 15;
        AI.aiController.AIWarning();
        Assert.Equal(5, AI.metalCount);
        // Our ship sits straight below at (0, -4, 0), so the aim is (0, -1, 0); the stub's Vector3
        // equality tolerates 1e-5.
        Assert.Equal(new Vector3(0, -1, 0), gate.attackDirectionObject.transform.right);
        AI.aiController.AIWarning();
        Assert.Equal(5, AI.metalCount);

        for (int i = 0; i < 2; i++) // first brings the pathfinder back for free, then has too little metal to launch it
        {
            AI.aiController.AIIdle();
            host.Execute("wait 0.1");
            Assert.Same(gate, AI.selfCharacterController);
            Assert.Empty(Play.All<PathfinderShipController>());
            Assert.Equal(5, AI.metalCount);
        }
    }

    // The AI runs for the computer gatekeeper alone; a human gatekeeper's pathfinder that finds a ship fires nothing
    [Fact]
    public void HumanGatekeepersFoundTargetFiresNothing()
    {
        var host = Play.Game("JoinTestAsGatekeeper");
        // Bob starts at (-5, 0), to the gate's side, where the pathfinder sent out by the commands
        // below will find him.
        var bob = Bob(host, "-5 0").selfCharacterController;
        foreach (var command in new[] { "click TechnologyPanelButton", "down PathfinderShipSkill", "drag 1400 200", "up",
            "down InputButton1", "drag 960 1000", "up", "wait 7" })
            host.Execute(command); // the pathfinder ship goes out beside the gate and finds bob
        Assert.True(Play.Me.aiController.animator.GetBool("Is_foundTargetCharacter"));
        // The target is found, yet bob keeps full hp and our metal stays at 90, so nothing was
        // fired for a human gatekeeper.
        Assert.Equal((90, bob.hpMax), (Play.Me.metalCount, bob.hp));
    }

    // A remote player joins; its ship is its own, and the local railgun hits this copy
    [Fact]
    public void RemotePlayerJoinsAndRailgunHitsIt()
    {
        var host = Play.Game();
        var remote = Bob(host);
        var ship = remote.selfCharacterController;
        Assert.IsType<MothershipController>(ship);
        // Neither bob's player object nor his ship is owned locally, and his interface stays
        // inactive.
        Assert.False(remote.photonView.IsMine || ship.photonView.IsMine);
        Assert.False(remote.selfInterface.activeInHierarchy);
        Assert.Same(remote.selfPlayer, ship.selfPlayer);

        // At (2, 5, 0) our ship shares bob's height of 5, so a railgun aimed to the right reaches
        // him; one hit removes exactly 1 hp.
        Play.Me.selfCharacterObject.transform.position = new Vector3(2, 5, 0);
        foreach (var command in new[] { "down RailgunSkill", "drag 1400 200", "up", "down InputButton1", "drag 1500 540" })
            host.Execute(command); // railgun onto the first input button, aimed right at bob
        var log = Logged(() => { host.Execute("up"); host.Execute("wait 1"); });
        Assert.Equal(ship.hpMax - 1, ship.hp);
        Assert.DoesNotContain(log, line => line.StartsWith("Error"));
    }

    // A copy another player owns reads back, each send tick, what was written
    [Fact]
    public void RemoteOwnedCopiesKeepWhatWasWritten()
    {
        var host = Play.Game();
        var remote = Bob(host);
        var bob = (Photon.Realtime.Player)remote.selfPlayer;
        var color = new Color(0.2f, 0.4f, 0.6f);
        remote.powerColor = color;
        // Values are written through RPCs named for each class, with the field name as the key;
        // the 1.5 s wait spans several send ticks, after which they must read back unchanged.
        Tool.RpcUploadInfo(remote.photonView, "RpcPlayerChange", "metalCount", 42);
        Tool.RpcUploadInfo(remote.selfCharacterController.photonView, "RpcCharacterChange", "Hp", 6f);
        // The planet is instantiated as bob's, so the local side does not own it, yet every field
        // set on the next lines must survive.
        var planet = PhotonNetwork.InstantiateFor(bob, "Planet", new Vector3(20, -20, 0), Quaternion.identity).GetComponent<PlanetController>();
        planet.planetID = 77; planet.hp = 55; planet.ownerPlayer = "Local"; planet.defendArmy = 30; planet.defendRatio = 0.5f;
        planet.ownerPowerNumber["Local"] = 50; planet.ownerLeftArmy[bob] = 20; planet.ownerBreakdownSpeed[bob] = 10;

        var log = Logged(() => host.Execute("wait 1.5"));
        Assert.DoesNotContain(log, line => line.StartsWith("Error"));
        Assert.Equal((42, color, 6f), (remote.metalCount, remote.powerColor, remote.selfCharacterController.hp));
        // hpMax is never written and is checked at 100, alongside the fields that were set.
        Assert.Equal((77, 55, 100, "Local", 30f, 0.5f, 50f, 20f, 10), (planet.planetID, planet.hp, planet.hpMax, planet.ownerPlayer,
            planet.defendArmy, planet.defendRatio, planet.ownerPowerNumber["Local"], planet.ownerLeftArmy[bob], planet.ownerBreakdownSpeed[bob]));
    }
}
