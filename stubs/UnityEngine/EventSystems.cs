// A stand-in for the Unity engine, not the engine: the event trigger that the scripts wire, the
// calls by which the host delivers pointer enter, exit and down to it, and the editor's way of
// wiring it in a scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown }

    public class BaseEventData { }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent
        {
            // Wired in the scene, and copied with it; listeners added at run time are not.
            [SerializeField] internal List<Action> calls = new List<Action>();
            readonly List<Action<BaseEventData>> listeners = new List<Action<BaseEventData>>();

            public void AddListener(Action<BaseEventData> call) => listeners.Add(call);

            public void Invoke(BaseEventData eventData)
            {
                calls.ForEach(call => call());
                listeners.ForEach(listener => listener(eventData));
            }
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerEnter(BaseEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);

        public void OnPointerExit(BaseEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);

        public void OnPointerDown(BaseEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddVoidPersistentListener(UnityEngine.EventSystems.EventTrigger.TriggerEvent unityEvent, Action call) => unityEvent.calls.Add(call);
    }
}
