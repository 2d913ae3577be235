/*
 * Reads the handlers attached to a control's event, so a replacement control can take them over.
 * Windows Forms keeps them in the component's Events list under a static key field, named
 * EventClick in .NET Framework and ClickEvent in Mono; both names are tried.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace DAFTAR_AI.Utilities
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Returns the delegates attached to the named event, or none when it has no handlers.
        /// </summary>
        public static Delegate[] GetEventHandlers(Control control, string eventName)
        {
            const BindingFlags StaticFields = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            EventHandlerList events = (EventHandlerList)typeof(Component)
                .GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(control, null);

            for (Type type = control.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo keyField = type.GetField("Event" + eventName, StaticFields)
                    ?? type.GetField(eventName + "Event", StaticFields);
                if (keyField != null)
                {
                    Delegate handlers = events[keyField.GetValue(null)];
                    return handlers?.GetInvocationList() ?? new Delegate[0];
                }
            }
            return new Delegate[0];
        }
    }
}
