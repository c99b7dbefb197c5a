/*
 * Base event: listeners match on the type string, and a Unity object can ride along as payload.
 */
using UnityEngine;

public class CoreEvent
{

    public string eventType = string.Empty;
    public Object dataObject;

    public CoreEvent(string eventType)
    {
        this.eventType = eventType;
    }
}
