/*
 * Plain data holders for AI trigger events: AITriggerEvent carries an event type and a message
 * text, and SingerTriggerMessage adds the id of the singer the event belongs to.
 */
using System.Dynamic;

namespace SingingTool.Model.AITrigger {
    public class AITriggerEvent {

        public AITriggerEvent() {
        }

        public AITriggerEvent(AITriggerEventType eventType) {
            this.EventType = eventType;
        }
        public AITriggerEventType EventType { get; set; }

        public string EventMessage { get; set; }
    }
    public class SingerTriggerMessage {
        public string SingerId { get; set; }
        public AITriggerEventType TriggerEventType { get; set; }
        public string Message { get; set; }
    }
}
