/*
 * Asks whether to quit in a yes/no box on layer 9, with yes highlighted; margins are set before
 * base.Awake so centring uses them, and yes saves settings before quitting.
 */
using UnityEngine;

public class MessageBoxQuit : MessageBoxYesNo
{
    public override void Awake()
    {
        this.xmlID = "core_quit";

        this.relativeMarginLeft = 0.3f;
        this.relativeMarginTop = 0.3f;

        this.highlightYes = true;

        base.Awake();

        this.SetLayer(9);
    }

    protected override void YesPressed()
    {
        Settings.SaveSettings();
        Application.Quit();
        this.Close();
    }

    protected override void NoPressed()
    {
        this.Close();
    }
}
