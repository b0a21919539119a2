// Stand-in for Unity's UI, events, event systems, TextMeshPro and the Input System (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.EventSystems, TMPro, UnityEngine.InputSystem): only what the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A call set up in the editor: target, method name and an optional argument.</summary>
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        internal abstract UnityEventBase Copy(Dictionary<Object, Object> map);
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void AddPersistentCall(Object target, string methodName, object argument = null) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        public void Invoke()
        {
            foreach (var call in persistentCalls.ToList())
                if (call.target != null) Engine.Call(call.target, call.methodName, call.argument);
            foreach (var listener in listeners.ToList()) Engine.Guard(() => listener());
        }

        internal override UnityEventBase Copy(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (var call in persistentCalls)
                copy.persistentCalls.Add(new PersistentCall { target = (Object)Engine.CopyValue(call.target, map), methodName = call.methodName, argument = call.argument });
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position;
    }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem instance;
        /// <summary>
        /// Unlike Unity, where current is null while no EventSystem is active, this stub creates a
        /// GameObject named "EventSystem" with one on first read and keeps returning it.
        /// </summary>
        public static EventSystem current => instance != null ? instance : instance = new GameObject("EventSystem").AddComponent<EventSystem>();
        public GameObject pointerOverObject; // the interface object under the pointer, set by the host's input
        /// <summary>
        /// Unity asks the input module whether the pointer's last raycast hit an object; this stub
        /// only checks whether the host has set pointerOverObject.
        /// </summary>
        public bool IsPointerOverGameObject() => pointerOverObject != null;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Unity's Button invokes onClick only for a left click while it is active and
        /// interactable; this stub invokes it on every click it receives.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            public object value;
            public T ReadValue<T>() => (T)value;
        }
    }

    public class PlayerInput : Behaviour
    {
        /// <summary>What the Input System does when an action fires: "On" + its name, sent to this object.</summary>
        public void Trigger(string actionName, object value)
        {
            if (enabled && gameObject.activeInHierarchy) SendMessage("On" + actionName, new InputAction.CallbackContext { value = value });
        }
    }
}
