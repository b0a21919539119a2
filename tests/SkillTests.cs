/*
 * Checks the technology tree and the skills it grants, through the same host commands a player
 * uses. Game sets up a quiet scene and opens the technology panel, optionally developing
 * technologies in order. Bind then drags the player's own skill icon onto InputButton1, and Fire
 * presses that button, aims along +x and releases it. Each skill test follows Game, Bind, then
 * Fire. A technology's Image colour encodes its state: green for developed, blue for available,
 * red for locked.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Technology tree, skill binding and tooltip, skills fired from input buttons.
public class SkillTests
{
    static PlayerController Me => Play.Me;
    static TechnologyTree Tree => Me.selfTechnologyTree;
    static Vector3 Ship => Me.selfCharacterObject.transform.position;
    static TechnologyTemplate Tech(string name) => Host.Find(name + "Technology").GetComponent<TechnologyTemplate>();
    /// <summary>
    /// Technology state is read from the node's Image colour.
    /// </summary>
    static Color Colour(string name) => Tech(name).GetComponent<Image>().color;

    // Planets moved off, the ship far from the gatekeeper and repaired, panel 2 open, technologies clicked in order.
    static Host Game(params string[] technologies)
    {
        var host = Play.Game();
        int i = 0;
        // Planets are lined up 10 units apart from (100, 100), far from where the ship is put, so
        // that none of them takes part.
        foreach (var p in Play.All<PlanetController>()) p.transform.position = new Vector3(100 + 10 * i++, 100, 0);
        // (-22, 22) keeps the ship away from the gatekeeper at the origin.
        Me.selfCharacterObject.transform.position = new Vector3(-22, 22, 0);
        Me.selfCharacterController.hp = Me.selfCharacterController.hpMax;
        host.Execute("click TechnologyPanelButton");
        // Clicks follow the given order, so a prerequisite must come before what depends on it.
        foreach (var t in technologies) host.Execute($"click {t}Technology");
        return host;
    }

    // Drags our skill icon (the gatekeeper has some of the same name) onto InputButton1.
    static void Bind(Host host, string skill)
    {
        // Tries the names suffixed #1, #2 and so on, until the icon found belongs to the local
        // player.
        int n = 1;
        while (Host.Find($"{skill}Skill#{n}").GetComponent<SkillTemplate>().selfPlayerController != Me) n++;
        // Screen point (1400, 200) is where InputButton1 lies, as its Show output in
        // DraggingSkillOntoButtonBindsIt confirms.
        foreach (var c in new[] { $"down {skill}Skill#{n}", "drag 1400 200", "up" }) host.Execute(c);
    }

    // Presses InputButton1, aims to +x, releases after holding.
    static void Fire(Host host, int hold = 0)
    {
        // With hold 0 the button is released at once after the drag; WarpDriveJumpsByChargeTime
        // passes 1 to charge the jump.
        foreach (var c in new[] { "down InputButton1", "drag 1500 540", $"wait {hold}", "up" }) host.Execute(c);
    }

    [Fact]
    public void DevelopingTechnologyGivesSkillAndUnlocksNext()
    {
        var host = Game();
        // Railgun starts developed, ScoutDrone starts available, and WideExplore starts locked
        // behind ScoutDrone.
        Assert.Equal((Color.green, Color.blue, Color.red), (Colour("Railgun"), Colour("ScoutDrone"), Colour("WideExplore")));
        // The starting tree already holds one attack skill, the Railgun, and a MiningUpgrade
        // building.
        Assert.Equal("RailgunSkill(Clone)", Assert.Single(Tree.attackTypeSkillList).name);
        Assert.Contains(Tree.planetBuildingList, b => b is MiningUpgrade);

        host.Execute("click ScoutDroneTechnology");
        // Developing ScoutDrone turns it green, unlocks WideExplore and places the new skill under
        // the skill panel at local (0, -200), which Show reports as screen point (960, 700).
        Assert.Equal((true, Color.green, Color.blue), (Tech("ScoutDrone").isDeveloped, Colour("ScoutDrone"), Colour("WideExplore")));
        var skill = Assert.IsType<ScoutDrone>(Assert.Single(Tree.exploringTypeSkillList));
        Assert.Equal((Me.skillPanelContent.transform, new Vector3(0, -200, 0)), (skill.transform.parent, skill.transform.localPosition));
        Assert.Contains("ScoutDrone at (960.0, 700.0)", Host.Show("ScoutDroneSkill"));
    }

    [Fact]
    public void TechnologyNeedsItsPrerequisiteAndSkillsTakeNextSlot()
    {
        var host = Game("GammaRay");
        // Clicked before its prerequisite, GammaRay stays red and undeveloped, and no GammaRay of
        // ours exists.
        Assert.Equal((false, Color.red), (Tech("GammaRay").isDeveloped, Colour("GammaRay")));
        Assert.DoesNotContain(Play.All<GammaRay>(), g => g.selfPlayerController == Me);

        host.Execute("click WarpDriveTechnology");
        Assert.Equal(Color.blue, Colour("GammaRay"));
        host.Execute("click GammaRayTechnology");
        host.Execute("click RailgunTechnology"); // already developed: nothing more
        // Two attack skills and one building: the click on the already developed Railgun added
        // nothing.
        Assert.Equal((Color.green, 2, 1), (Colour("GammaRay"), Tree.attackTypeSkillList.Count, Tree.planetBuildingList.Count));
        // The second attack skill sits at (200, -400), and PathfinderShip, the third exploring
        // skill, sits at (400, -200). This fits 200 units per slot along x and one row per skill
        // type.
        Assert.Equal(new Vector3(200, -400, 0), Tree.attackTypeSkillList[1].transform.localPosition);

        foreach (var t in new[] { "ScoutDrone", "WideExplore", "PathfinderShip" }) host.Execute($"click {t}Technology");
        Assert.Equal(new Vector3(400, -200, 0), Tree.exploringTypeSkillList.Single(k => k is PathfinderShip).transform.localPosition);
        Assert.Contains(Tree.planetBuildingList, b => b is TechnologyUpgrade);
        // Six technologies: Railgun from the start, plus WarpDrive, GammaRay, ScoutDrone,
        // WideExplore and PathfinderShip.
        Assert.Equal(6, Tree.developedTechnologyList.Count);
    }

    [Fact]
    public void DraggingSkillOntoButtonBindsIt()
    {
        var host = Game();
        var railgun = Tree.attackTypeSkillList[0];
        var home = railgun.transform.position;
        // Dropping at (1000, 600) hits no input button, so no button gets the skill and the icon
        // snaps back home.
        foreach (var c in new[] { "down RailgunSkill", "drag 1000 600", "up" }) host.Execute(c);
        Assert.All(Play.All<SkillInputButton>(), b => Assert.Null(b.connectedSkill));
        Assert.Equal(home, railgun.transform.position);

        Bind(host, "Railgun");
        var button = Host.Find("InputButton1");
        // Binding puts the Railgun sprite on the button's first child, while the icon itself still
        // returns home.
        Assert.Equal((railgun, "Railgun", home), (button.GetComponent<SkillInputButton>().connectedSkill,
            button.transform.GetChild(0).GetComponent<Image>().sprite.name, railgun.transform.position));
        Assert.Contains("Railgun at (1400.0, 200.0)", Host.Show("InputButton1"));
    }

    [Fact]
    public void HoveringSkillShowsDescription()
    {
        var host = Game("WarpDrive");
        // Hovering the developed WarpDrive skill opens the description frame; its text names the
        // skill and shows level 3.
        host.Execute("hover WarpDriveSkill(Clone)");
        Assert.True(Me.descriptionFrame != null);
        string shown = Host.Show("Description"); // the frame's text, with the level in red
        Assert.Contains("躍遷移動", shown);
        Assert.Contains(">3<", shown);
        // Hovering nothing closes the frame within 0.1 s and leaves no Description object.
        host.Execute("hover");
        host.Execute("wait 0.1");
        Assert.True(Me.descriptionFrame == null);
        Assert.DoesNotContain("Description", Host.Show(""));
    }

    /// <summary>
    /// Counts only bullets fired by the local player.
    /// </summary>
    static BulletController[] Ours() => Play.All<BulletController>().Where(b => b.selfPlayer == Photon.Pun.PhotonNetwork.LocalPlayer).ToArray();

    [Fact]
    public void RailgunShootsForOneMetal()
    {
        var host = Game();
        Bind(host, "Railgun");
        Me.metalCount = 2;
        Fire(host);
        // One shot costs one metal: 2 leaves 1, and the bullet flies along +x. With 0 metal,
        // firing adds no second bullet.
        Assert.Equal((Vector3.right, 1), (Assert.Single(Ours()).attackVector, Me.metalCount));
        Me.metalCount = 0;
        Fire(host);
        Assert.Single(Ours());
    }

    [Fact]
    public void ScoutDroneWarnsOfPlanetsOnItsPath()
    {
        var host = Game("ScoutDrone");
        Bind(host, "ScoutDrone");
        var planets = Play.All<PlanetController>();
        // Three planets 8 units ahead at y offsets -2, 0 and 2, across the drone's path.
        for (int i = 0; i < 3; i++) planets[i].transform.position = Ship + new Vector3(8, 2 * i - 2, 0);
        Me.metalCount = 19;
        Fire(host);
        Assert.Empty(Play.All<ScoutDroneController>());
        Me.metalCount = 25;
        Fire(host);
        var drone = Assert.Single(Play.All<ScoutDroneController>()).GetComponent<Rigidbody2D>();
        // 19 metal is too little to launch. With 25, the launch leaves 5, a cost of 20, and the
        // drone flies at 6 units a second along +x.
        Assert.Equal((5, 6f, 0f), (Me.metalCount, drone.velocity.x, drone.velocity.y));
        host.Execute("wait 1.5");
        var warnings = Play.All<WarningUIController>();
        Assert.NotEmpty(warnings);
        // After 1.5 s, the warnings read 8ly and hang under the player's interface; they are gone
        // 2 s later, and the drone 2 s after that.
        Assert.All(warnings, w => Assert.Equal(("8ly", Me.selfInterface.transform), (w.distanceText.text, w.transform.parent)));
        host.Execute("wait 2");
        Assert.Empty(Play.All<WarningUIController>());
        host.Execute("wait 2");
        Assert.Empty(Play.All<ScoutDroneController>());
    }

    [Fact]
    public void WarpDriveJumpsByChargeTime()
    {
        var host = Game("WarpDrive");
        Bind(host, "WarpDrive");
        var warp = (WarpDrive)Tree.movingTypeSkillList[0];
        var start = Ship;
        Fire(host, 1);
        Assert.InRange(warp.jumpDistance, 4.0f, 4.4f); // held 1.4 s (down, drag, wait 1) at level 3
        host.Execute("wait 0.2");
        // 0.2 s after release the ship sits jumpDistance to the right of where it started, and
        // three warp shadows of ours remain until they vanish within a second.
        Assert.Equal(0, (start + Vector3.right * warp.jumpDistance - Ship).magnitude, 3);
        Assert.Equal(3, Play.All<WarpShadowController>().Count(w => w.selfPlayerController == Me));
        host.Execute("wait 1");
        Assert.Empty(Play.All<WarpShadowController>());
    }

    [Fact]
    public void WideExploreWarnsOfOtherMothership()
    {
        var host = Game("ScoutDrone", "WideExplore");
        Bind(host, "WideExplore");
        // A remote player bob appears 20 units to the right. Without firing no warning shows;
        // firing reports him at 20ly with a single warning.
        host.Execute($"remote bob {Ship.x + 20} {Ship.y}");
        host.Execute("wait 1");
        Assert.Empty(Play.All<WarningUIController>());
        Fire(host);
        Assert.Contains("Distance: 20ly", Host.Show("ly"));
        Assert.Single(Play.All<WarningUIController>());
    }

    [Fact]
    public void GammaRayHitsEnemiesEachInterval()
    {
        var host = Game("WarpDrive", "GammaRay");
        Bind(host, "GammaRay");
        // bob is put 2 units to the right, close enough for the ray to hit him.
        host.Execute($"remote bob {Ship.x + 2} {Ship.y}");
        var bob = Play.All<MothershipController>().Single(m => m.selfPlayerController != Me);
        Me.metalCount = 9;
        Fire(host);
        host.Execute("wait 1");
        // Nine metal is one short of the cost of 10, so neither side changes.
        Assert.Equal((9, 10f), (Me.metalCount, bob.hp));
        Me.metalCount = 10;
        Fire(host);
        // Ten metal pays, and bob loses 1 hit point at once and another after 0.5 s. He ends
        // between 5 and 7 after 3 s more, while our own ship keeps 10.
        Assert.Equal((0, 9f), (Me.metalCount, bob.hp));
        host.Execute("wait 0.5");
        Assert.Equal(8, bob.hp);
        host.Execute("wait 3");
        Assert.InRange(bob.hp, 5, 7);
        Assert.Equal(10, Me.selfCharacterController.hp);
    }

    [Fact]
    public void PathfinderShipTakesAndGivesBackControl()
    {
        var host = Game("ScoutDrone", "WideExplore", "PathfinderShip");
        Bind(host, "PathfinderShip");
        var mothership = Me.selfCharacterController;
        var camera = Me.clientCamera;
        Me.metalCount = 30;
        Fire(host);
        var ship = Assert.IsType<PathfinderShipController>(Me.selfCharacterController);
        // Launching costs 10 of the 30 metal and hands control and the client camera to the new
        // ship, disabling the mothership's camera.
        Assert.Equal((ship.characterCamera, true, false, 20), (Me.clientCamera, Me.clientCamera.enabled, camera.enabled, Me.metalCount));
        var at = ship.transform.position;
        foreach (var c in new[] { "move 1 0", "wait 1", "move 0 0" }) host.Execute(c);
        Assert.True(ship.transform.position.x > at.x + 5);
        // Moving now drives the pathfinder more than 5 units along x, while the mothership stays
        // put.
        Assert.Equal(at.x, mothership.transform.position.x, 3);

        Fire(host);
        Assert.True(ship == null);
        // Firing again destroys the pathfinder and gives back the mothership, its camera and its
        // control.
        Assert.Equal((mothership, camera, true, true), (Me.selfCharacterController, Me.clientCamera, camera.enabled, mothership.isControl));
    }
}
