/// <summary>
/// Draws a one-line warning: the term title is shifted right by half the height, next to a warning
/// icon straddling the top edge. The empty WidgetPressed override makes presses do nothing.
/// </summary>
public class WarningMessage : Widget {

    protected override void DrawContent() {
        termEditIconAlignTop = true;
        termEditIconAlignLeft = false;
        UnityEngine.GUI.Label(new UnityEngine.Rect(rect.x + rect.height * 0.5f, rect.y, rect.width - rect.height, rect.height), languageTerm.title, Layout.widgets_style_message);
        UnityEngine.GUI.Label(new UnityEngine.Rect(rect.x, rect.y - rect.height * 0.5f, rect.height, rect.height), string.Empty, Layout.widgets_style_warning);
    }

    protected override void WidgetPressed() {
    }
}
