/*
 * A Switcher that controls other widgets' show flags. A press toggles widgetToSwitch and forces
 * the on and off lists, and Update copies widgetToSwitch.show back into switched.
 */
using UnityEngine;

public class WidgetSwitcher : Switcher {
    public Widget widgetToSwitch;

    public Widget[] widgetsToSwitchOn, widgetsToSwitchOff;

    public override void Update() {
        base.Update();
        // Overrides the Switcher's own toggle, so the target's visibility decides the displayed
        // state.
        if (widgetToSwitch) switched = widgetToSwitch.show;
    }

    protected override void WidgetPressed() {
        base.WidgetPressed();
        // switched has already flipped in base.WidgetPressed; the targets change only when the
        // switcher is enabled.
        if (!disabled) {
            if (widgetToSwitch != null) widgetToSwitch.show = !widgetToSwitch.show;
            if (widgetsToSwitchOn != null) foreach (Widget widget in widgetsToSwitchOn) widget.show = true;
            if (widgetsToSwitchOff != null) foreach (Widget widget in widgetsToSwitchOff) widget.show = false;
        }
    }
}
