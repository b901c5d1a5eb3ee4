// Stand-in for UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.Rendering.SortingGroup (Unity is not here):
// listener lists that Invoke raises, the event system's selection, the pointer-click handler and its event data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Runtime listeners only; Invoke runs over a copy, so a listener may add or remove listeners.
        internal readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.UI;

    public class EventSystem : MonoBehaviour
    {
        private static EventSystem s_Current;

        // There is no pointer and no scene EventSystem here: one instance stands for it.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                    s_Current = new EventSystem();
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        // True while a selection change is being sent; a SetSelectedGameObject made meanwhile is ignored.
        public bool alreadySelecting { get; private set; }

        // Sends deselect to the Selectables of the old object, then select to those of the new one.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (alreadySelecting || selected == currentSelectedGameObject)
                return;
            alreadySelecting = true;
            try
            {
                if (currentSelectedGameObject != null)
                    foreach (Selectable s in Selectables(currentSelectedGameObject))
                        s.OnDeselected();
                currentSelectedGameObject = selected;
                if (selected != null)
                    foreach (Selectable s in Selectables(selected))
                        s.OnSelected();
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        private static IEnumerable<Selectable> Selectables(GameObject go)
        {
            return go.GetComponentsInChildren<Selectable>(true).Where(s => s.gameObject == go);
        }

        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public GameObject rawPointerPress { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}
