/*
 * Draws yes and no buttons centred between flexible spaces, each 40% of the panel width. By
 * default no comes first and yes sits on the right; yesOnTheRight false swaps them. Either may use
 * the highlighted style. Presses go to the virtual NoPressed and YesPressed, which do nothing
 * unless a subclass overrides them.
 */
using UnityEngine;

public class MessageBoxYesNo : MessageBox
{
    public bool highlightNo = false;
    public bool highlightYes = false;
    public bool yesOnTheRight = true;

    protected override void DrawPanelContent()
    {
        GUILayout.FlexibleSpace();
        if (this.yesOnTheRight)
        {
            this.DrawNoButton();
            this.DrawYesButton();
        }
        else
        {
            this.DrawYesButton();
            this.DrawNoButton();
        }
        GUILayout.FlexibleSpace();
    }

    private void DrawNoButton()
    {
        if (this.highlightNo)
        {
            if (InfoBoxLayout.DrawHighlightedButton(SystemTerm._no, GUILayout.Width(this.panelRect.width * 0.4f)))
            {
                this.NoPressed();
            }
        }
        else
        {
            if (InfoBoxLayout.DrawButton(SystemTerm._no, GUILayout.Width(this.panelRect.width * 0.4f)))
            {
                this.NoPressed();
            }
        }
    }

    private void DrawYesButton()
    {
        if (this.highlightYes)
        {
            if (InfoBoxLayout.DrawHighlightedButton(SystemTerm._yes, GUILayout.Width(this.panelRect.width * 0.4f)))
            {
                this.YesPressed();
            }
        }
        else
        {
            if (InfoBoxLayout.DrawButton(SystemTerm._yes, GUILayout.Width(this.panelRect.width * 0.4f)))
            {
                this.YesPressed();
            }
        }
    }

    protected virtual void NoPressed()
    {

    }

    protected virtual void YesPressed()
    {

    }
}
