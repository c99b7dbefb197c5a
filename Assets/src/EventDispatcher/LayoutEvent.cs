/*
 * Event class whose only predefined type is UPDATE_SIZES, though the constructor accepts any type
 * string.
 */
using UnityEngine;

public class LayoutEvent : CoreEvent
{
    public const string UPDATE_SIZES = "updateSizes";

    public LayoutEvent(string eventType) : 
        base(eventType) {}
}
