// Stand-in for Unity's UI: UnityEngine.EventSystems (pointer handlers, EventTrigger) and PointerInput, a stand-in-only way to deliver clicks.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData)
        {
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    // Stand-in only: delivers pointer events to an object as Unity's event system would after a raycast hit it.
    public static class PointerInput
    {
        // Down, up, then click (when the release resolves to the pressed handler). True if an enabled handler
        // took any of them (a non-interactable Selectable does not count).
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            var data = new PointerEventData();
            bool handled = false;
            GameObject pressed = GetEventHandler<IPointerDownHandler>(target);
            if (pressed != null)
            {
                handled |= Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
            }
            else
            {
                pressed = GetEventHandler<IPointerClickHandler>(target);
            }
            if (pressed == null) return handled;
            handled |= Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            if (pressed == GetEventHandler<IPointerClickHandler>(target))
            {
                handled |= Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
            }
            return handled;
        }

        // The target or its nearest ancestor with an active, enabled T (as ExecuteEvents.GetEventHandler).
        private static GameObject GetEventHandler<T>(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            }
            return null;
        }

        private static bool Execute<T>(GameObject go, Action<T> call)
        {
            bool handled = false;
            foreach (var h in Handlers<T>(go))
            {
                var c = (Component)(object)h;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                call(h);
                handled |= !(c is Selectable s) || s.interactable;
            }
            return handled;
        }

        private static List<T> Handlers<T>(GameObject go)
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (var h in go.GetComponentsInChildren<T>(true))
            {
                var c = (Component)(object)h;
                if (c.gameObject == go && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            }
            return list;
        }
    }
}
