/*
 * Debug window built on InfoBox that toggles global debug flags and prints live counts and values
 * from the GUI, text, interaction, input and marker systems. CheckForDebug opens it: in the editor
 * it watches key presses for the sequence D, E, B, U, G and then adds the window to the
 * GlobalControl object. Close switches the debug overlays off and clears showDebugWindow, so the
 * sequence can open the window again. While scroll-area debugging is on and the left mouse button
 * is held, OnGUI draws the debug style over every registered scroll view.
 */
using UnityEngine;

public class CoreDebug : InfoBox
{

    public CoreDebug() { }

    public static bool showDebugWindow = false;

    public override void Awake()
    {
        // Options and bounds are set before base.Awake runs. The y position equals 15% of the
        // screen height, e.g. 150 on a 1000-pixel-tall screen, with a 500x500 size.
        SetOptions(0, true, false);

        this.bounds = new Rect(0, Screen.height - 0.85f * Screen.height, 500, 500);
        base.Awake();

        AddMinimizeIcon();
        AddMaximizeIcon();
        AddCloseIcon();
        SetScrollable(true, false);

        dragable = true;
        sizeChangable = true;

        standardBounds = new Rect(0, 0, 500, 500);
    }

    protected override string GetTitle()
    {
        return "Debug";
    }

    protected override void DrawMainContent()
    {
        // Forces GUI.enabled on, so these controls stay interactive whatever state earlier GUI
        // code left behind.
        GUI.enabled = true;

        if (InfoBoxLayout.DrawOptionsButton("show logs"))
        {
            // A Debugger component is added only while Debugger.instance is null, so repeated
            // presses do not stack components.
            if (Debugger.instance == null)
            {
                gameObject.AddComponent<Debugger>();
            }
        }
        // Each toggle writes its result straight back into the static flag, so the window both
        // shows and edits the live value every frame.
        GlobalControl.isMobile = InfoBoxLayout.DrawOptionsToggle("act as mobile device", GlobalControl.isMobile);
        Layout.mobileLayout = InfoBoxLayout.DrawOptionsToggle("mobile layout", Layout.mobileLayout);
        UserInteraction.debugCameraControl = InfoBoxLayout.DrawOptionsToggle("show camera-control blocker", UserInteraction.debugCameraControl);
        LayoutScrollView.debugScrollAreas = InfoBoxLayout.DrawOptionsToggle("show scroll areas", LayoutScrollView.debugScrollAreas);

        InfoBoxLayout.DrawSpace();
        InfoBoxLayout.DrawHeadline("GUIObject");
        InfoBoxLayout.DrawText("count: " + GUIObject.GetGUIObjectList().Length);
        InfoBoxLayout.DrawText("under mouse: " + GUIObject.GetGUIObjectsUnderMouse().Length);
        InfoBoxLayout.DrawSpace();

        InfoBoxLayout.DrawHeadline("TextObject");
        InfoBoxLayout.DrawText("count: " + TextObject.GetTextObjectList().Length);
        InfoBoxLayout.DrawSpace();

        InfoBoxLayout.DrawHeadline("UserInteraction");
        InfoBoxLayout.DrawText("cameraControl: " + UserInteraction.cameraControl);
        InfoBoxLayout.DrawText("cameraControl disabled from extern: " + UserInteraction.GetDisabledCameraControl());
        InfoBoxLayout.DrawSpace();

        InfoBoxLayout.DrawHeadline("UserInputInfo");
        InfoBoxLayout.DrawText("positionDelta: " + UserInputInfo.positionDelta);
        InfoBoxLayout.DrawText("dragDelta: " + UserInputInfo.dragDelta);
        InfoBoxLayout.DrawText("scrollDelta: " + UserInputInfo.scrollDelta);
        InfoBoxLayout.DrawText("zoomDelta: " + UserInputInfo.zoomDelta);
        InfoBoxLayout.DrawText("tiltDelta: " + UserInputInfo.tiltDelta);
        InfoBoxLayout.DrawText("scrollingContentClickable: " + UserInputInfo.scrollingContentClickable);
        InfoBoxLayout.DrawText("doubleClick: " + UserInputInfo.doubleClick);
        InfoBoxLayout.DrawSpace();


        InfoBoxLayout.DrawHeadline("Marker");

        // Prints one line per hiding rectangle. Nothing appears under the headline when the array
        // is empty.
        MarkerHidingRectangle[] markerHidingRectangles = Marker.GetMarkerHidingRectangles();
        foreach (MarkerHidingRectangle markerHidingRectangle in markerHidingRectangles)
        {
            InfoBoxLayout.DrawText("blocking Rect: " + markerHidingRectangle.rect);
        }
    }

    public override void OnGUI()
    {
        base.OnGUI();

        // Runs after base.OnGUI, so the scroll-area overlays are drawn on top of the window.
        if (LayoutScrollView.debugScrollAreas && Input.GetMouseButton(0))
        {
            int i;
            for (i = LayoutScrollView.scrollViews.Count - 1; i > -1; i-- )
            {
                GUI.Label(LayoutScrollView.scrollViews[i].rect, string.Empty, Layout.global_debug);
            }
        }
    }

    public override void Close()
    {
        // The debug overlays are switched off before closing, so they do not outlive the window.
        UserInteraction.debugCameraControl = false;
        LayoutScrollView.debugScrollAreas = false;
        showDebugWindow = false;

        base.Close();
    }

    /// <summary>
    /// Counts how many keys of the D-E-B-U-G sequence have been typed in order so far.
    /// </summary>
    static int debugCheckIndex = 0;
    public static void CheckForDebug()
    {
        if (Application.isEditor)
        {
            // Any key press other than the next expected one resets progress to 0 without counting
            // that key. For example, D, E, D leaves the index at 0, so a fresh D is needed to
            // start again.
            if (Input.anyKeyDown)
            {
                if (debugCheckIndex == 0 && Input.GetKeyDown(KeyCode.D))
                {
                    debugCheckIndex++;
                }
                else if (debugCheckIndex == 1 && Input.GetKeyDown(KeyCode.E))
                {
                    debugCheckIndex++;
                }
                else if (debugCheckIndex == 2 && Input.GetKeyDown(KeyCode.B))
                {
                    debugCheckIndex++;
                }
                else if (debugCheckIndex == 3 && Input.GetKeyDown(KeyCode.U))
                {
                    debugCheckIndex++;
                }
                else if (debugCheckIndex == 4 && Input.GetKeyDown(KeyCode.G))
                {
                    // After G the index is reset. The window is added only while showDebugWindow
                    // is false, so repeating the sequence while it is open does nothing.
                    debugCheckIndex = 0;
                    if (!showDebugWindow)
                    {
                        showDebugWindow = true;
                        GlobalControl.instance.gameObject.AddComponent<CoreDebug>();
                    }
                }
                else
                {
                    debugCheckIndex = 0;
                }
            }
        }
    }
}
