// Stands in for the engine's input and screen: typed commands become input events, `show` prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Photon.Chat.Demo;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// pressed is the target of down, drag and up, and stays set between commands; hovered is the
    /// target of enter and exit events and of Rehover.
    /// </summary>
    GameObject pressed, hovered;

    /// <summary>A new game in this process: assets built, StartScene loaded.</summary>
    public Host()
    {
        Engine.Reset();
        PhotonNetwork.Reset();
        PlayerController.playerPair.Clear();
        Build.Game();
        // Drops the Rehover hooks of earlier Host instances, whose delegate target is a Host, so
        // only this instance's Rehover runs each frame.
        Engine.frameHooks.RemoveAll(hook => hook.Target is Host);
        Engine.frameHooks.Add(Rehover);
        // StartScene is requested through pendingScene, and one frame is then run.
        Engine.pendingScene = "StartScene";
        Engine.Frame();
    }

    /// <summary>
    /// Invariant culture makes "1.5" parse the same whatever the machine's locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    public static GameObject Find(string name)
    {
        // A suffix such as "Button#2" picks the second match: index becomes 2 − 1 = 1 and the name
        // becomes "Button". The check hash > 0 leaves a name that starts with '#' untouched.
        int index = 0, hash = name.LastIndexOf('#');
        if (hash > 0) { index = int.Parse(name.Substring(hash + 1)) - 1; name = name.Substring(0, hash); }
        // OrderBy is stable and false sorts before true, so shown objects come first in their
        // original order and hidden ones (under a CanvasGroup with alpha 0) come last.
        var all = Engine.LiveObjects().Where(g => g.name == name).OrderBy(g => !Shown(g)).ToList();
        // Instantiated copies carry the "(Clone)" suffix; they are searched only when no object
        // has the exact name.
        if (all.Count == 0) all = Engine.LiveObjects().Where(g => g.name == name + "(Clone)").OrderBy(g => !Shown(g)).ToList();
        // An index past the matches throws ArgumentException naming the object.
        return index < all.Count ? all[index] : throw new ArgumentException("no object " + name);
    }

    static void Send<T>(GameObject target, Action<T> call) where T : class
    {
        // GetComponents with an interface type returns every component implementing it, and each
        // call goes through Engine.Guard separately.
        foreach (var handler in target.GetComponents<T>())
            Engine.Guard(() => call(handler));
    }

    /// <summary>
    /// A fresh event is built for each call, so every handler sees Input.mousePosition as it is at
    /// that moment, for example after a drag moved it.
    /// </summary>
    static PointerEventData Pointer() => new PointerEventData { position = Input.mousePosition };

    /// <summary>As the event system does under a resting pointer: when the hovered object is gone, the new one of its name under its parent gets the enter.</summary>
    void Rehover()
    {
        // `is null` tests the reference itself, while `!=` goes through UnityEngine.Object's
        // equality, which also reports a destroyed object as null; only a reference to a destroyed
        // object gets past this line.
        if (hovered is null || hovered != null) return; // nothing hovered, or it is still there
        var parent = hovered.transform.parent;
        // The replacement is the first live object with the old name and the same parent
        // transform. If there is none, hovered becomes null and nothing more is sent until the
        // next hover.
        hovered = Engine.LiveObjects().FirstOrDefault(g => g.name == hovered.name && g.transform.parent == parent);
        if (hovered != null) Send<IPointerEnterHandler>(hovered, h => h.OnPointerEnter(Pointer()));
    }

    /// <summary>Runs one command line and returns what it prints.</summary>
    public string Execute(string line)
    {
        Rehover(); // the next frame's first pass comes before the typed line: what was rebuilt on the last frame is hovered when shown
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank or whitespace-only lines return nothing and do not advance time.
        if (words.Length == 0) return "";
        string output = "";
        switch (words[0])
        {
            case "type":
                var field = Find(words[1]);
                string text = string.Join(" ", words.Skip(2));
                // TMP input fields take precedence; otherwise the object must carry a legacy
                // InputField. Words after the field name are rejoined with single spaces, so runs
                // of spaces collapse.
                if (field.GetComponent<TMP_InputField>() is TMP_InputField tmp) tmp.text = text;
                else field.GetComponent<InputField>().text = text;
                break;
            case "click":
                var target = Find(words[1]);
                // Objects with no event-system handler are treated as world objects and get
                // OnMouseDown by SendMessage, with the pointer over nothing.
                if (target.GetComponent<IEventSystemHandler>() == null) { EventSystem.current.pointerOverObject = null; target.SendMessage("OnMouseDown"); break; }
                // For interface objects the pointer moves to the target, which stays
                // pointerOverObject through down, up and click and is cleared afterwards.
                Input.mousePosition = target.transform.position;
                EventSystem.current.pointerOverObject = target;
                Send<IPointerDownHandler>(target, h => h.OnPointerDown(Pointer()));
                Send<IPointerUpHandler>(target, h => h.OnPointerUp(Pointer()));
                Send<IPointerClickHandler>(target, h => h.OnPointerClick(Pointer()));
                EventSystem.current.pointerOverObject = null;
                break;
            case "down":
                // pressed stays set until `up`, so `drag` commands in between go to the same
                // object. Two extra numbers put the pointer there instead of at the object's
                // position.
                pressed = Find(words[1]);
                Input.mousePosition = words.Length > 3 ? new Vector3(Number(words[2]), Number(words[3])) : pressed.transform.position;
                EventSystem.current.pointerOverObject = pressed;
                Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(Pointer()));
                break;
            case "drag":
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]));
                Send<IDragHandler>(pressed, h => h.OnDrag(Pointer()));
                break;
            case "up":
                Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(Pointer()));
                // Clears both the pressed object and the event system's pointer target in one
                // assignment.
                pressed = EventSystem.current.pointerOverObject = null;
                break;
            case "hover":
                // The old hovered object gets its exit before the new one gets its enter; `hover`
                // with no name only sends the exit.
                if (hovered != null) Send<IPointerExitHandler>(hovered, h => h.OnPointerExit(Pointer()));
                hovered = words.Length > 1 ? Find(words[1]) : null;
                if (hovered != null) Send<IPointerEnterHandler>(hovered, h => h.OnPointerEnter(Pointer()));
                break;
            case "move":
                // Every PlayerInput found receives the Move action with the typed x and y.
                foreach (var input in UnityEngine.Object.FindObjectsOfType<PlayerInput>())
                    input.Trigger("Move", new Vector2(Number(words[1]), Number(words[2])));
                break;
            case "wait":
                // wait advances the engine by the given amount and, like show and unknown
                // commands, returns before the extra 0.2 run below.
                Engine.Run(Number(words[1]));
                return "";
            case "show":
                return Show(words.Length > 1 ? words[1] : "");
            case "room":
                PhotonNetwork.AddRoom(words[1], int.Parse(words[2]));
                break;
            case "remote":
                Remote(words[1], new Vector3(Number(words[2]), Number(words[3])));
                break;
            case "chat":
                Chat(words[1]);
                break;
            default:
                return "unknown command: " + words[0] + "\n";
        }
        // Every other command is followed by a 0.2 run, so what it triggered has happened before
        // the next line; output stays empty for these.
        Engine.Run(0.2f);
        return output;
    }

    /// <summary>A remote player joins the room; its client's Instantiate and SelfPlayer RPCs arrive here.</summary>
    static void Remote(string nickName, Vector3 position)
    {
        // An instance of PlayerMothership is made for the new player, its character is placed at
        // the given position, and two SelfPlayer RPCs naming that player go through the player
        // root's view and the character's view.
        var player = PhotonNetwork.AddRemotePlayer(nickName);
        var spawn = PhotonNetwork.InstantiateFor(player, "PlayerMothership", Vector3.zero, Quaternion.identity).GetComponent<PlayerController>();
        spawn.selfCharacterObject.transform.position = position;
        Tool.RpcUploadInfo(spawn.photonView, "RpcPlayerChange", "SelfPlayer", player);
        Tool.RpcUploadInfo(spawn.selfCharacterController.photonView, "RpcCharacterChange", "SelfPlayer", player);
    }

    static void Chat(string channel)
    {
        var gui = UnityEngine.Object.FindObjectOfType<ChatGui>();
        // The ChatGui and its app-id checker are built only the first time, with the text fields
        // they use; later calls reuse the one found.
        if (gui == null)
        {
            gui = new GameObject("ChatGui").AddComponent<ChatGui>();
            gui.CurrentChannelText = new GameObject("ChannelText").AddComponent<Text>();
            gui.CurrentChannelText.transform.SetParent(gui.transform, false);
            var checker = new GameObject("ChatAppIdChecker").AddComponent<ChatAppIdCheckerUI>();
            checker.Description = checker.gameObject.AddComponent<Text>();
        }
        // Each call adds a new selector named "Channel:" plus the channel, with a Label text
        // child, and clicks it.
        var selector = new GameObject("Channel:" + channel).AddComponent<ChannelSelector>();
        new GameObject("Label").AddComponent<Text>().transform.SetParent(selector.transform, false);
        selector.SetChannel(channel);
        selector.OnPointerClick(Pointer());
    }

    static bool Shown(GameObject g)
    {
        // Walks from the object up through every ancestor; any CanvasGroup with alpha at or below
        // 0 hides it, as with the player panels built with alpha 0.
        for (var t = g.transform; t != null; t = t.parent)
            if (t.GetComponent<CanvasGroup>() is CanvasGroup group && group.alpha <= 0) return false;
        return true;
    }

    /// <summary>
    /// Only the direct parent is included, e.g. "Canvas/Login", not the full path.
    /// </summary>
    static string Path(GameObject g) => g.transform.parent == null ? g.name : g.transform.parent.name + "/" + g.name;

    /// <summary>The screen: texts, coloured or pictured interface images, and world objects.</summary>
    public static string Show(string filter)
    {
        // The header line is filtered like the rest, so a filter that does not match it drops it.
        var lines = new List<string> { $"scene {Engine.sceneName}, time {Time.time:F1}" };
        var view = UnityEngine.Object.FindObjectsOfType<Camera>().LastOrDefault(c => c.enabled); // the player's own camera draws over the scene's
        if (view != null) lines.Add($"{Path(view.gameObject)}: camera at {view.transform.position} size {view.orthographicSize}");
        foreach (var g in Engine.LiveObjects().Where(Shown))
        {
            // TMP texts must be enabled and non-empty; legacy Text components are listed when
            // non-empty, with no enabled check.
            foreach (var text in g.GetComponents<TMP_Text>().Where(t => t.enabled && t.text != ""))
                lines.Add($"{Path(g)}: {text.text}");
            foreach (var text in g.GetComponents<Text>().Where(t => t.text != ""))
                lines.Add($"{Path(g)}: {text.text}");
            if (g.tag == "room") lines.Add($"{Path(g)}: room button");
            // Images that are plain white and have no sprite are left out.
            foreach (var image in g.GetComponents<Image>().Where(i => i.color != Color.white || i.sprite != null))
                lines.Add($"{Path(g)}: image {image.color}{(image.sprite != null ? " " + image.sprite.name : "")} at {(Vector2)g.transform.position}");
            // Only objects with a SpriteRenderer are listed as world objects; characters add their
            // hp, and planets add their id, hp, owner and metal.
            if (g.GetComponent<SpriteRenderer>() is SpriteRenderer sprite)
            {
                string line = $"{Path(g)} at {g.transform.position}";
                if (g.GetComponent<CharacterController>() is CharacterController c) line += $" hp {c.hp}/{c.hpMax}";
                if (g.GetComponent<PlanetController>() is PlanetController p)
                {
                    line += $" planet {p.planetID} hp {p.hp}/{p.hpMax} owner {p.ownerPlayer} metal {p.metalCount}";
                    // The attack direction's right vector gives the signal angle through Atan2 in
                    // degrees: (0, 1) gives 90° and (−1, 0) gives 180°. It is printed only while
                    // Is_SignalActive is true.
                    var signal = p.attackDirectionObject.transform.right;
                    if (p.planetAnimator.GetBool("Is_SignalActive")) line += $" signal {Math.Atan2(signal.y, signal.x) * 180 / Math.PI:F0}°";
                }
                lines.Add(line);
            }
        }
        // Matching is a case-insensitive substring test, so an empty filter keeps every line.
        return string.Join("\n", lines.Where(l => l.Contains(filter, StringComparison.OrdinalIgnoreCase))) + "\n";
    }
}
