/*
 * Centres a message box with margins of 12.5% of the screen width and 25% of its height, and draws
 * a half-width OK button in the panel that closes it; subclasses change the margins before calling
 * Awake.
 */
using UnityEngine;

public class MessageBox : InfoBox
{
    protected float relativeMarginLeft = 0.125f;
    protected float relativeMarginTop = 0.25f;

    public override void Awake()
    {
        this.SetOptions(0, true, false);

        this.SetCenteredBounds(Screen.width * this.relativeMarginLeft, Screen.height * this.relativeMarginTop);

        base.Awake();
    }

    protected override void DrawPanelContent()
    {
        if (InfoBoxLayout.DrawButton(SystemTerm._ok, GUILayout.Width(this.panelRect.width * 0.5f)))
        {
            this.Close();
        }
    }
}
