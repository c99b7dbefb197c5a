/*
 * Base for scene controllers: Awake publishes the instance statically and subscribes ResetScene to
 * the restart event, whose base handling only unpauses the game.
 */
using UnityEngine;


public class SceneController : EventDispatcher     // basic Scenen Controller, have to be extended
{
    public static SceneController instance;

    public virtual void Awake()
    {
        instance = this;
        GlobalControl.instance.restartSceneByGlobalControl = false;
        EventDispatcher.AddEventListener(SceneEvent.RESTART_SCENE, ResetScene);
    }

    public virtual void ResetScene(CoreEvent coreEvent)
    {
        GlobalControl.isPaused = false;
    }

    protected Rect GetMessageBoxRect()
    {
        return new Rect(Layout.leftPadding, Screen.height - 150.0f, Screen.width - Layout.leftPadding*2.0f - Screen.width*0.33f, 150.0f);
    }
}
