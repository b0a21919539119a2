// Stands in for the game's prefabs, Civilization assets and animator controllers, as the editor would hold them.
using System.Collections.Generic;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static partial class Build
{
    /// <summary>
    /// Every prefab is a root-level object registered with Resources under its name, which is how
    /// Resources.Load elsewhere finds it, e.g. "RoomButton" in LobbyScene.
    /// </summary>
    static GameObject Prefab(string name, string tag = "Untagged", bool ui = false)
    {
        var go = Node(name, null, 0, 0, ui, tag);
        Resources.Register(name, go);
        return go;
    }

    static void Prefabs()
    {
        // Tagged "room", which Show reports as a room button; its Label child starts with empty
        // text.
        var roomButton = Prefab("RoomButton", "room", true);
        Add<Image>(roomButton);
        Add<Button>(roomButton);
        Label("Label", roomButton.transform, 0, 0);

        Sprite(Prefab("Boundary"), "Boundary");
        // Crosshair must be registered here, before the Character calls below load it by name.
        Sprite(Prefab("Crosshair"), "Crosshair");

        var warningUI = Prefab("WarningUI", ui: true);
        Add<WarningUIController>(warningUI).distanceText = Label("Distance", warningUI.transform, 0, 0);
        // The warning UI has a single always-true Show state of 2 seconds whose exit event is
        // "Destroy".
        AnimatorWith(warningUI, State("Show", a => true, 2f, exit: new[] { "Destroy" }));

        // Both planet types share one layout from Planet<T> and differ only in controller type and
        // sprite name.
        Planet<SolidPlanetController>("Planet");
        Planet<NeutronStarController>("NeutronStar");

        var bullet = Prefab("Bullet", "Bullet");
        Add<PhotonView>(bullet);
        // A bullet lasts 3 and moves at speed 500. Unlike most colliders here, its 0.2-radius
        // collider is solid, not a trigger.
        Add<BulletController>(bullet, b => { b.existTime = 3; b.speed = 500; });
        Sprite(bullet, "Bullet");
        Add<Rigidbody2D>(bullet);
        Collider(bullet, 0.2f, false);

        var gammaRay = Prefab("GammaRay");
        Add<PhotonView>(gammaRay);
        Add<GammaRayController>(gammaRay, g => g.rayDamageInterval = 0.5f);
        Sprite(gammaRay, "GammaRay");
        // The ray's trigger collider is offset one unit along x and starts disabled. Pulse turns
        // it on only while the 2-second Fire state plays after the GammaRayStart trigger, a span
        // of four 0.5 damage intervals; Off has length 0.
        Add<CircleCollider2D>(gammaRay, c => { c.radius = 1; c.offset = new Vector2(1, 0); c.isTrigger = true; c.enabled = false; });
        AnimatorWith(gammaRay, Pulse("Fire", "GammaRayStart", 2f), State("Off", a => true, 0));

        var wideExplore = Prefab("WideExploreCircle");
        Add<PhotonView>(wideExplore);
        Add<WideExploreController>(wideExplore).warningUIPrefab = warningUI.GetComponent<WarningUIController>();
        // A 40-radius trigger, disabled until the 1-second Pulse state after WideExploreStart
        // turns it on; it shares the warning UI prefab with the drone.
        Collider(wideExplore, 40, true, false);
        AnimatorWith(wideExplore, Pulse("Pulse", "WideExploreStart", 1f), State("Off", a => true, 0));

        var warpShadow = Prefab("WarpShadow");
        Add<PhotonView>(warpShadow);
        // The shadow lasts 1 and uses the mothership's sprite.
        Add<WarpShadowController>(warpShadow, w => w.existTime = 1);
        Sprite(warpShadow, "Mothership");

        // The pathfinder gets speed 8, hp 3, a solid 0.4 collider and a 6-radius warning range;
        // only it and the two player characters get a warning range.
        var pathfinder = Character<PathfinderShipController>(Prefab("PathfinderShip", "Character"), "PathfinderShip", 8, 3, 0.4f, false);
        WarningRange(pathfinder, 6);

        // The drone's collider is a trigger, and it gets its own Rigidbody2D.
        var drone = Character<ScoutDroneController>(Prefab("ScoutDrone"), "ScoutDrone", 6, 1, 0.3f, true);
        drone.warningUIPrefab = warningUI.GetComponent<WarningUIController>();
        Add<Rigidbody2D>(drone.gameObject);

        // Each skill is a standalone UI object holding its template and icon; the number is its
        // metal cost and the string its description text, which is empty for WarpDrive.
        var skills = new Dictionary<string, SkillTemplate>
        {
            ["Railgun"] = Skill<Railgun>("Railgun", SkillTemplate.SkillType.Attack, 1, "電磁砲"),
            ["ScoutDrone"] = Skill<ScoutDrone>("ScoutDrone", SkillTemplate.SkillType.Exploring, 20, "偵察無人機"),
            ["WarpDrive"] = Skill<WarpDrive>("WarpDrive", SkillTemplate.SkillType.Moving, 0, ""),
            ["WideExplore"] = Skill<WideExplore>("WideExplore", SkillTemplate.SkillType.Exploring, 0, "廣域探索"),
            ["GammaRay"] = Skill<GammaRay>("GammaRay", SkillTemplate.SkillType.Attack, 10, "伽馬射線"),
            ["PathfinderShip"] = Skill<PathfinderShip>("PathfinderShip", SkillTemplate.SkillType.Exploring, 10, "探路艦"),
        };
        // Only Railgun gets an AudioSource. WarpDrive's jump interval is set through a cast
        // because the dictionary holds SkillTemplate.
        skills["Railgun"].gameObject.AddComponent<AudioSource>();
        ((WarpDrive)skills["WarpDrive"]).jumpInterval = 3;

        var buildings = new Dictionary<string, PlanetBuildingTemplate>
        {
            ["MiningUpgrade"] = Building<MiningUpgrade>("MiningUpgrade"),
            ["TechnologyUpgrade"] = Building<TechnologyUpgrade>("TechnologyUpgrade"),
        };

        // In the mothership tree, Railgun starts developed and unlocks ScoutDrone and WarpDrive;
        // ScoutDrone leads to WideExplore and on to PathfinderShip, and WarpDrive leads to
        // GammaRay. Both trees take skills and buildings from the same dictionaries, so they share
        // those objects.
        var mothershipTree = Tree("MothershipTechnologyTree", skills, buildings,
            ("Railgun", null, true, "MiningUpgrade"), ("ScoutDrone", "Railgun", false, null), ("WarpDrive", "Railgun", false, null),
            ("WideExplore", "ScoutDrone", false, null), ("GammaRay", "WarpDrive", false, null), ("PathfinderShip", "WideExplore", false, "TechnologyUpgrade"));
        // The gate tree has two roots, both already developed, with no links between them.
        var gateTree = Tree("GateTechnologyTree", skills, buildings,
            ("PathfinderShip", null, true, "MiningUpgrade"), ("GammaRay", null, true, null));

        // One management unit, power bar and description frame prefab are built here and handed to
        // both players.
        var unit = Prefab("PlanetManagementUnit", ui: true);
        var unitController = Add<PlanetManagementUnitController>(unit);
        unitController.planetIconbackground = Add<Image>(unit);
        unitController.planetIcon = Add<Image>(Ui("Icon", unit.transform, -200, 0));
        unitController.planetNameText = Label("PlanetID", unit.transform, -100, 0);
        unitController.buildingFrame = Ui("Buildings", unit.transform, 0, 0);

        var bar = Prefab("PowerRatioBar", ui: true);
        Add<Image>(bar);
        Add<PowerRatioBarShow>(bar).ownerText = Label("Owner", bar.transform, 0, 30);
        // The Owner label is the only TextMeshProUGUI under the bar, so it is the one switched
        // off, and Show skips disabled TMP texts.
        bar.GetComponentInChildren<TextMeshProUGUI>().enabled = false;

        var description = Prefab("DescriptionFrame", ui: true);
        Add<Image>(description);
        Label("Description", description.transform, 0, 0);

        // The mothership player starts with 30 metal. Its character gets speed 5, hp 10 and a
        // solid 0.5 collider, and is a child of the player root.
        var mothership = Player("PlayerMothership", mothershipTree, unitController, bar, description, 30);
        var ship = Character<MothershipController>(Node("Mothership", mothership.transform, 0, 0, tag: "Character"), "Mothership", 5, 10, 0.5f, false);
        Wire(mothership, ship);

        var gatePlayer = Player("PlayerGate", gateTree, unitController, bar, description, 100);
        // The gate is a trigger of radius 1.5 with speed 10 and hp max 100.
        var gate = Character<GatekeeperController>(Node("Gate", gatePlayer.transform, 0, 0, tag: "Character"), "Gate", 10, 100, 1.5f, true);
        // Character sets hp to hpMax, so this line must come after it for the gate to start at 0
        // of 100 (Show prints hp 0/100).
        gate.hp = 0;
        gate.cameraRange = 10;
        gate.repairGateInterval = 1;
        Wire(gatePlayer, gate);
        // The AI is a child of the gate player and is linked both ways: it holds the
        // PlayerController, and the PlayerController holds it.
        var ai = Node("AI", gatePlayer.transform);
        var aiController = Add<AIController>(ai);
        aiController.selfPlayerController = gatePlayer.GetComponent<PlayerController>();
        // AIWarning is listed first. Its condition needs Is_foundTargetCharacter and a current
        // layer-0 state of AIIdle or AIWarning, and it lasts 3. AIIdle has no condition and lasts
        // 20. Each state's enter event carries its own name.
        aiController.animator = AnimatorWith(ai,
            State("AIWarning", a => a.GetBool("Is_foundTargetCharacter") && (a.GetCurrentAnimatorStateInfo(0).IsName("AIIdle")
                || a.GetCurrentAnimatorStateInfo(0).IsName("AIWarning")), 3f, enter: new[] { "AIWarning" }),
            State("AIIdle", null, 20f, enter: new[] { "AIIdle" }));
        gatePlayer.GetComponent<PlayerController>().aiController = aiController;
    }

    static void Planet<T>(string name) where T : PlanetController, new()
    {
        // The planet root gets a network view, a sprite named after the prefab and a trigger
        // collider of radius 1; the controller then gets hp max 100 and mining speed 1.
        var planet = Prefab(name, "Planet");
        Add<PhotonView>(planet);
        Sprite(planet, name);
        Collider(planet, 1, true);
        var controller = Add<T>(planet);
        controller.hpMax = 100;
        controller.miningSpeed = 1;
        // Layers 0 to 3 each pair a state turned on by a bool (DestroyMode, DefendMode,
        // CoexistMode, BreakdownMode) with an always-true one. Only layer 0's fallback, Idle, has
        // length 1 and raises UpdatePlanetAttribute and ProduceResource on entry; Calm, Alone and
        // Whole have length 0 and no events.
        controller.planetAnimator = AnimatorWith(planet,
            State("PlanetDestroy", a => a.GetBool("DestroyMode"), 0, enter: new[] { "PlanetDestroy" }),
            State("Idle", a => true, 1, enter: new[] { "UpdatePlanetAttribute", "ProduceResource" }),
            State("Defend", a => a.GetBool("DefendMode"), 1, 1, new[] { "DefendAttack" }), State("Calm", a => true, 0, 1),
            State("Coexist", a => a.GetBool("CoexistMode"), 1, 2, new[] { "Coexisting" }), State("Alone", a => true, 0, 2),
            State("Breakdown", a => a.GetBool("BreakdownMode"), 1, 3, new[] { "Breakdowning" }), State("Whole", a => true, 0, 3));
        controller.attackDirectionObject = Node("AttackDirection", planet.transform);
        // The hp bar sits below the planet at -1.2, and the owner text sits above it at 1.2.
        controller.hpBar = Node("HpBar", planet.transform, 0, -1.2f);
        controller.controllerNameText = WorldText("Owner", planet.transform, 1.2f);
        Add<Canvas>(Node("Canvas", planet.transform));
        // A separate child carries the 5-radius trigger for the planet's warning range, linked
        // back to this controller.
        var range = Node("WarningRange", planet.transform);
        Collider(range, 5, true);
        Add<PlanetWarningRangeController>(range).selfPlanetController = controller;
    }

    static T Character<T>(GameObject go, string sprite, float speed, float hpMax, float radius, bool trigger) where T : CharacterController, new()
    {
        // Adds to an existing object rather than making a prefab, so callers decide whether the
        // character is a root prefab or a child node.
        Add<PhotonView>(go);
        Sprite(go, sprite);
        Collider(go, radius, trigger);
        var character = Add<T>(go);
        character.speed = speed;
        // hp starts equal to hpMax; callers that want another start, like the gate, overwrite it
        // afterwards.
        character.hp = character.hpMax = hpMax;
        character.isControl = true;
        character.characterAnimator = Add<Animator>(go);
        character.nameText = WorldText("Name", go.transform, 1);
        character.hpText = WorldText("Hp", go.transform, -1);
        character.hpBar = Node("HpBar", go.transform, 0, -1.3f);
        // Each character's camera starts disabled, so Show, which reports the last enabled camera,
        // ignores it until it is enabled.
        character.characterCamera = Add<Camera>(Node("Camera", go.transform), c => { c.orthographicSize = 10; c.enabled = false; });
        character.attackDirectionObject = Node("AttackDirection", go.transform);
        // The arrow sits one unit out along the attack direction's x axis and starts hidden.
        character.attackArrowObject = Node("AttackArrow", character.attackDirectionObject.transform, 1, 0);
        character.attackArrowObject.SetActive(false);
        character.crosshairPrefab = Resources.Load<GameObject>("Crosshair");
        return character;
    }

    static T Skill<T>(string name, SkillTemplate.SkillType type, int metalCost, string description) where T : SkillTemplate, new()
    {
        // Skills are built with no parent, 100 by 100, and named with a "Skill" suffix; every
        // skill starts at level 3.
        var go = Ui(name + "Skill", null, 0, 0, 100, 100);
        var skill = Add<T>(go);
        skill.skillType = type;
        skill.metalCost = metalCost;
        skill.level = 3;
        skill.descriptionString = description;
        Add<Image>(Ui("Icon", go.transform, 0, 0, 100, 100), i => i.sprite = Resources.Load<Sprite>("Image/" + name));
        return skill;
    }

    static T Building<T>(string name) where T : PlanetBuildingTemplate, new()
    {
        // Buildings are 20 by 20 images whose sprite is loaded from Image/ plus the name.
        var go = Ui(name, null, 0, 0, 20, 20);
        Add<Image>(go, i => i.sprite = Resources.Load<Sprite>("Image/" + name));
        return Add<T>(go);
    }

    /// <summary>A technology tree: each entry names its skill, its prerequisite, whether it starts developed, and a building.</summary>
    static TechnologyTree Tree(string name, Dictionary<string, SkillTemplate> skills, Dictionary<string, PlanetBuildingTemplate> buildings,
        params (string skill, string pre, bool developed, string building)[] entries)
    {
        var tree = Add<TechnologyTree>(Ui(name, null, 0, 0));
        var technologies = new Dictionary<string, TechnologyTemplate>();
        int row = 0;
        foreach (var entry in entries)
        {
            // Rows are placed 60 apart going down: the first entry at y 0, the second at -60, and
            // so on.
            var technology = Add<TechnologyTemplate>(Ui(entry.skill + "Technology", tree.transform, 0, -60 * row++));
            Add<Image>(technology.gameObject);
            Label("Label", technology.transform, 0, 0, entry.skill);
            technology.isDeveloped = entry.developed;
            technology.preTechnologyList = new List<TechnologyTemplate>();
            technology.postTechnologyList = new List<TechnologyTemplate>();
            // A skill name missing from the dictionary throws here, as does an unknown building
            // name below.
            technology.getSkillList = new List<SkillTemplate> { skills[entry.skill] };
            technology.getPlanetBuildingList = new List<PlanetBuildingTemplate>();
            if (entry.building != null) technology.getPlanetBuildingList.Add(buildings[entry.building]);
            // The prerequisite is looked up among entries already added, so each entry must come
            // after its prerequisite; links are kept in both directions.
            if (entry.pre != null)
            {
                technology.preTechnologyList.Add(technologies[entry.pre]);
                technologies[entry.pre].postTechnologyList.Add(technology);
            }
            // Keyed by skill name, so a second entry with the same skill would replace the first
            // as a prerequisite for later entries.
            technologies[entry.skill] = technology;
        }
        return tree;
    }

    /// <summary>A player prefab's root: PlayerController, its interface and its Civilization.</summary>
    static GameObject Player(string name, TechnologyTree tree, PlanetManagementUnitController unit, GameObject bar, GameObject description, int metal)
    {
        var root = Prefab(name);
        Add<PhotonView>(root);
        Add<Rigidbody2D>(root);
        var player = Add<PlayerController>(root);
        player.playerAnimator = Add<Animator>(root);
        // PlayerInput is added in a disabled state.
        Add<PlayerInput>(root).enabled = false;
        // Each player prefab gets its own Civilization instance pointing at its tree.
        player.selfCivilization = ScriptableObject.CreateInstance<Civilization>();
        player.selfCivilization.selfTechnologyTree = tree;
        player.planetManagementUnitPrefab = unit;
        player.powerRatioBarPrefab = bar.GetComponent<PowerRatioBarShow>();
        player.descriptionFramePrefab = description;
        player.metalCount = metal;

        // The interface spans 1920 by 1080 and carries a CanvasGroup, which Shown checks along
        // with every other ancestor.
        var ui = Ui("Interface", root.transform, 0, 0, 1920, 1080);
        Add<CanvasGroup>(ui);
        Add<Canvas>(ui);
        var t = ui.transform;
        player.resourceTableMetalCountText = Label("Metal", t, 100, 1040);
        player.resourceTableGasCountText = Label("Gas", t, 260, 1040);
        player.resourceTableNuclearCountText = Label("Nuclear", t, 420, 1040);
        player.noticeText = Label("Notice", t, 960, 980);
        player.restartButton = Button("Restart", t, 1800, 1040, player, "OnClickRestartButton").gameObject;
        // The three panel buttons call the same method with 1, 2 and 3 as the argument.
        Button("PlanetPanelButton", t, 700, 40, player, "OnClickPanelButton", 1);
        Button("TechnologyPanelButton", t, 880, 40, player, "OnClickPanelButton", 2);
        Button("ManagementPanelButton", t, 1060, 40, player, "OnClickPanelButton", 3);

        player.topPanel = Ui("TopPanel", t, 960, 700, 1200, 500);
        // Sorting orders stack the top panel at 1 and the input controls at 2.
        Add<Canvas>(player.topPanel).sortingOrder = 1;
        var panels = new List<Transform>();
        // The four panels overlap at the top panel's centre. Each starts with alpha 0 and
        // blocksRaycasts false, so Show hides it and Find lists it after shown objects. Only the
        // first three get content; SparePanel stays empty.
        foreach (var panelName in new[] { "PlanetPanel", "TechnologyPanel", "ManagementPanel", "SparePanel" })
        {
            var panel = Ui(panelName, player.topPanel.transform, 0, 0, 1200, 500);
            Add<CanvasGroup>(panel, g => { g.alpha = 0; g.blocksRaycasts = false; });
            panels.Add(panel.transform);
        }
        var p = panels[0];
        player.planetPanel = p.gameObject;
        player.planetFrameBackground = Add<Image>(Ui("PlanetFrame", p, -500, 150, 150, 150));
        player.planetFrameIcon = Add<Image>(Ui("PlanetIcon", p, -500, 150, 100, 100));
        player.planetHpText = Label("PlanetHp", p, -250, 200);
        player.planetHpBar = Ui("PlanetHpBar", p, -250, 170);
        player.planetDefendRatioText = Label("PlanetAtkDef", p, -250, 120);
        player.planetDefendRatioBar = Ui("PlanetAtkDefBar", p, -250, 90);
        player.planetMetalCountText = Label("PlanetMetal", p, 0, 200);
        player.planetGasCountText = Label("PlanetGas", p, 0, 160);
        player.planetNuclearCountText = Label("PlanetNuclear", p, 0, 120);
        player.planetPowerPercentText = Label("PlanetDomination", p, 0, 40);
        player.powerRatioFrame = Ui("PowerRatioFrame", p, 0, 0, 600, 30);
        player.planetCoexistButton = Button("Coexist", p, 300, -150, player, "OnClickPlanetPanelCoexistButton").gameObject;
        Button("Breakdown", p, 500, -150, player, "OnClickPlanetPanelBreakdownButton");
        player.closestPlanetButton = Button("ClosestPlanet", p, -500, -150, player, "OnClickClosestPlanetButton");

        player.technologyPanelContent = Ui("TechnologyContent", panels[1], -400, 200);
        player.skillPanelContent = Ui("SkillContent", panels[1], 0, 200);
        player.planetManagementPanelContent = Ui("ManagementContent", panels[2], 0, 200);

        player.inputControlSet = Ui("InputControlSet", t, 1600, 200, 600, 400);
        Add<Canvas>(player.inputControlSet).sortingOrder = 2;
        for (int i = 1; i <= 3; i++)
        {
            // Three skill buttons sit at x -200, -50 and 100, 150 apart, each with an icon child
            // and a link to the player.
            var button = Ui("InputButton" + i, player.inputControlSet.transform, -200 + 150 * (i - 1), 0, 120, 120);
            Add<Image>(Ui("Icon", button.transform, 0, 0, 100, 100));
            Add<SkillInputButton>(button).selfPlayerController = player;
        }
        var joystick = Ui("Joystick", t, 200, 200, 200, 200);
        // The joystick's range is 50, and its core is a 60 by 60 child at its centre.
        Add<JoystickController>(joystick, j => { j.selfPlayerController = player; j.joystickRange = 50; j.joystickCore = Ui("JoystickCore", joystick.transform, 0, 0, 60, 60); });
        player.selfInterface = ui;
        return root;
    }

    static void Wire(GameObject root, CharacterController character)
    {
        // Links the player root to its character object, controller and camera, then gives the
        // character a 5-radius warning range.
        var player = root.GetComponent<PlayerController>();
        player.selfCharacterObject = character.gameObject;
        player.selfCharacterController = character;
        player.clientCamera = character.characterCamera;
        WarningRange(character, 5);
    }

    static void WarningRange(CharacterController character, float radius)
    {
        // Adds a child named WarningRange with a trigger collider of the given radius, linked back
        // to the character.
        var range = Node("WarningRange", character.transform);
        Collider(range, radius, true);
        Add<CharacterWarningRangeController>(range).selfCharacterController = character;
    }
}
