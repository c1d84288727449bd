// Stand-in for UnityEngine.EventSystems.EventTrigger, its TriggerEvent and BaseEventData: the event type that
// scripts keep as a serialized callback list; no pointer events are routed.
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }
    }
}
