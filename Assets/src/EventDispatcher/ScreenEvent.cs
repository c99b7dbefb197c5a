/*
 * Event carrying a screen width and height in int fields. RESOLUTION_CHANGE is its predefined
 * type, but the constructor takes any type string.
 */
using UnityEngine;

public class ScreenEvent : CoreEvent
{

    public const string RESOLUTION_CHANGE = "resolutionChange";

    public int screenWidth;
    public int screenHeight;

    public ScreenEvent(string eventType, int screenWidth, int screenHeight) :
        base(eventType)
    {
        this.screenWidth = screenWidth;
        this.screenHeight = screenHeight;
    }
}
