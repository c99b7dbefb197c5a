/*
 * Event class with RESTART_SCENE and LOAD_SCENE constants, though the constructor accepts any type
 * string.
 */
using UnityEngine;

public class SceneEvent : CoreEvent
{

    public const string RESTART_SCENE = "restartScene";
    public const string LOAD_SCENE = "loadScene";

    public SceneEvent(string eventType) :
        base(eventType) {}
}
