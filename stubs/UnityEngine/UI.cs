// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and TextMesh Pro's text (TMPro): state only, no drawing.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        /// <summary>
        /// This stub returns only the field. Unity's Selectable also counts as not interactable
        /// when a parent CanvasGroup has interactable turned off.
        /// </summary>
        public bool IsInteractable() { return interactable; }
    }

    /// <summary>Runs its onClick listeners when clicked while active and interactable.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEngine.Events.UnityEvent onClick = new UnityEngine.Events.UnityEvent();

        /// <summary>
        /// This stub ignores the event data, so a click with any button counts. Unity's Button
        /// responds only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (enabled && gameObject.activeInHierarchy && IsInteractable()) onClick.Invoke();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class EventSystem : Behaviour
    {
        /// <summary>The first enabled EventSystem on an active scene object, or null.</summary>
        public static EventSystem current
        {
            get
            {
                foreach (EventSystem es in Engine.SceneComponents<EventSystem>())
                    if (es && es.enabled && es.gameObject.activeInHierarchy) return es;
                return null;
            }
        }
    }

    public class BaseInputModule : Behaviour { }

    [RequireComponent(typeof(EventSystem))]
    public class StandaloneInputModule : BaseInputModule { }

    public class BaseEventData
    {
        readonly EventSystem eventSystem;
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    /// <summary>
    /// Pointer events for the host's click/enter/exit commands. A click goes to the first object,
    /// from the target up through its parents, that has an enabled click handler; enter and exit go
    /// to the target and each of its parents. Each returns whether any handler ran. A handler's exception is logged.
    /// </summary>
    public static class ExecuteEvents
    {
        public static bool Click(GameObject target)
        {
            return Send<IPointerClickHandler>(target, true, (h, e) => h.OnPointerClick(e));
        }

        public static bool Enter(GameObject target)
        {
            return Send<IPointerEnterHandler>(target, false, (h, e) => h.OnPointerEnter(e));
        }

        public static bool Exit(GameObject target)
        {
            return Send<IPointerExitHandler>(target, false, (h, e) => h.OnPointerExit(e));
        }

        static bool Send<T>(GameObject target, bool firstOnly, Action<T, PointerEventData> call) where T : class
        {
            if (!target || !target.activeInHierarchy) return false;
            PointerEventData data = new PointerEventData(EventSystem.current);
            bool any = false;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                bool here = false;
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    T handler = c as T;
                    if (handler == null || !c) continue;
                    Behaviour b = c as Behaviour;
                    if (b != null && !b.enabled) continue;
                    try { call(handler, data); } catch (Exception e) { Engine.LogException(e); }
                    here = true;
                }
                any |= here;
                if (here && firstOnly) break;
            }
            return any;
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public virtual string text { get; set; } = "";

        public void SetText(string value) { text = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
