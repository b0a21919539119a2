// Stands in for the Unity editor's work: the game's scenes, prefabs, assets and animator controllers,
// built in code. Numbers (speeds, hp, costs, ranges) are plain asset data that let each job be played.
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Build
{
    /// <summary>
    /// Creates a named object with the given tag and ui flag. SetParent is called with
    /// worldPositionStays false and the position is then set as localPosition, so x and y are
    /// always offsets from the parent (or world coordinates when parent is null), and z is always
    /// 0.
    /// </summary>
    static GameObject Node(string name, Transform parent, float x = 0, float y = 0, bool ui = false, string tag = "Untagged")
    {
        var go = new GameObject(name, ui) { tag = tag };
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Passes ui true to Node and then casts the transform to RectTransform to set its size, so the
    /// cast depends on ui objects getting a RectTransform; width and height default to 160 by 40.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x, float y, float w = 160, float h = 40)
    {
        var go = Node(name, parent, x, y, true);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        return go;
    }

    /// <summary>
    /// The init callback runs on the new component before it is returned, so callers can set fields
    /// inline and still use the result in the same expression.
    /// </summary>
    static T Add<T>(GameObject go, Action<T> init = null) where T : Component, new()
    {
        var c = go.AddComponent<T>();
        init?.Invoke(c);
        return c;
    }

    static TextMeshProUGUI Label(string name, Transform parent, float x, float y, string text = "") =>
        Add<TextMeshProUGUI>(Ui(name, parent, x, y), t => t.text = text);

    static TextMeshPro WorldText(string name, Transform parent, float y) =>
        Add<TextMeshPro>(Node(name, parent, 0, y));

    /// <summary>
    /// The child label's text is the button's own name, which is what Find and Show see. A
    /// persistent click call is added only when a target is given, with method and argument passed
    /// along as they are.
    /// </summary>
    static Button Button(string name, Transform parent, float x, float y, UnityEngine.Object target = null, string method = null, object argument = null)
    {
        var go = Ui(name, parent, x, y);
        Add<Image>(go);
        var button = Add<Button>(go);
        Label("Label", go.transform, 0, 0, name);
        if (target != null) button.onClick.AddPersistentCall(target, method, argument);
        return button;
    }

    /// <summary>
    /// Missing enter or exit lists become empty arrays, and the update list is always empty, so no
    /// event array on the callback is null.
    /// </summary>
    static OnStateCallBack Events(string[] enter = null, string[] exit = null)
    {
        var callBack = ScriptableObject.CreateInstance<OnStateCallBack>();
        callBack.stateEnterEvent = enter ?? new string[0];
        callBack.stateUpdateEvent = new string[0];
        callBack.stateExitEvent = exit ?? new string[0];
        return callBack;
    }

    /// <summary>
    /// Every state gets exactly one callback behaviour from Events, carrying its enter and exit
    /// event names; layer defaults to 0.
    /// </summary>
    static AnimatorState State(string name, Func<Animator, bool> condition, float length, int layer = 0, string[] enter = null, string[] exit = null, Action<Animator, bool> clip = null) =>
        new AnimatorState { name = name, condition = condition, length = length, layer = layer, clip = clip, behaviours = { Events(enter, exit) } };

    /// <summary>
    /// The controller is named after the object plus "Controller" and receives the states in the
    /// order given.
    /// </summary>
    static Animator AnimatorWith(GameObject go, params AnimatorState[] states)
    {
        var controller = new RuntimeAnimatorController { name = go.name + "Controller" };
        controller.states.AddRange(states);
        return Add<Animator>(go, a => a.runtimeAnimatorController = controller);
    }

    /// <summary>A state whose animation switches the object's collider on while it plays.</summary>
    static AnimatorState Pulse(string name, string trigger, float length) =>
        State(name, a => a.GetTrigger(trigger), length, clip: (a, on) => a.GetComponent<CircleCollider2D>().enabled = on);

    static CircleCollider2D Collider(GameObject go, float radius, bool trigger, bool enabled = true) =>
        Add<CircleCollider2D>(go, c => { c.radius = radius; c.isTrigger = trigger; c.enabled = enabled; });

    static SpriteRenderer Sprite(GameObject go, string spriteName) =>
        Add<SpriteRenderer>(go, r => r.sprite = Resources.Load<Sprite>("Image/" + spriteName));

    /// <summary>Builds every asset once and registers the scenes: what the editor and the build would hold.</summary>
    public static void Game()
    {
        // Only stores the four scene builder methods under their names; none of them runs here.
        Engine.scenes["StartScene"] = StartScene;
        Engine.scenes["LobbyScene"] = LobbyScene;
        Engine.scenes["RoomScene"] = RoomScene;
        Engine.scenes["GameScene"] = GameScene;
        // Prefabs runs with Engine.buildingAssets set, and the flag is cleared afterwards.
        // LobbyScene and GameScene load RoomButton and Boundary by the names Prefabs registers.
        Engine.buildingAssets = true;
        Prefabs();
        Engine.buildingAssets = false;
    }

    public static void StartScene()
    {
        var canvas = Node("Canvas", null, 0, 0, true);
        var manager = Add<StartSceneManager>(Node("StartSceneManager", null));
        manager.playerAccountInputField = Add<TMP_InputField>(Ui("Account", canvas.transform, 960, 700));
        manager.playerPasswordInputField = Add<TMP_InputField>(Ui("Password", canvas.transform, 960, 640));
        manager.actionTipsText = Label("TipText", canvas.transform, 960, 800);
        // Login and Register sit 100 either side of x 960, with the two test-join buttons in a
        // second row below them.
        Button("Login", canvas.transform, 860, 560, manager, "OnClickLogin");
        Button("Register", canvas.transform, 1060, 560, manager, "OnClickRegister");
        Button("JoinTestAsMothership", canvas.transform, 860, 480, manager, "OnClickJoinTestAsMothership");
        Button("JoinTestAsGatekeeper", canvas.transform, 1060, 480, manager, "OnClickJoinTestAsGatekeeper");
    }

    public static void LobbyScene()
    {
        var canvas = Node("Canvas", null, 0, 0, true);
        var manager = Add<LobbySceneManager>(Node("LobbySceneManager", null));
        manager.inputRoomName = Add<InputField>(Ui("RoomName", canvas.transform, 960, 900));
        manager.roomListTop = Ui("RoomList", canvas.transform, 960, 800);
        // Loaded by the name that Prefabs registered with Resources.Register, so Game must have
        // run before this scene is built.
        manager.roomButton = Resources.Load<GameObject>("RoomButton");
        manager.roomButtonDistance = 60;
        manager.score = Label("Score", canvas.transform, 1700, 1000);
        Button("Create", canvas.transform, 1200, 900, manager, "OnClickCreateRoom");
        Button("Refresh", canvas.transform, 1200, 840, manager, "OnClickRefresh");
    }

    public static void RoomScene()
    {
        var canvas = Node("Canvas", null, 0, 0, true);
        // This button has no persistent target; a runtime listener loads GameScene directly
        // instead.
        Button("Start", canvas.transform, 960, 540).onClick.AddListener(() => SceneManager.LoadScene("GameScene"));
    }

    public static void GameScene()
    {
        // An orthographic size of 30 shows 60 units vertically, the same span as the boundaries
        // below, which sit under the manager at the origin and mark the corners (-30, -30) and
        // (30, 30).
        Add<Camera>(Node("Main Camera", null, 0, 0), c => c.orthographicSize = 30);
        var managerObject = Node("GameSceneManager", null);
        var manager = Add<GameSceneManager>(managerObject);
        manager.startBoundary = Node("StartBoundary", managerObject.transform, -30, -30);
        manager.endBoundary = Node("EndBoundary", managerObject.transform, 30, 30);
        manager.boundaryObject = Resources.Load<GameObject>("Boundary");
        manager.planetSpawnDensity = 0.25f;
    }
}
