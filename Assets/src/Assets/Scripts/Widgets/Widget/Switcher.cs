/*
 * A toggle widget: each press flips switched, which picks the background style and whether the
 * normal or active content texture is drawn. Update caches both textures and the rect, and
 * recomputes the aspect-preserving content rects only when one of them changes. DrawContent then
 * draws with those cached rects. Its rect-sized RepeatButton reports true on every frame the mouse
 * is held, so the shared pressBlocker (cleared on mouse-up in Widget.Update) allows one toggle per
 * press and also stops the base OnGUI button from toggling again in the same frame.
 */
using UnityEngine;

public class Switcher : Widget {
    public bool switched = false;

    public Texture2D contentTexture;
    public Texture2D contentTextureActive;
    private Texture2D checkContentTexture, checkContentTextureActive;
    private Rect checkContentRect;
    Rect contentTextureRect = new Rect(0, 0, 0, 0);
    Rect contentTextureActiveRect = new Rect(0, 0, 0, 0);

    public override void Update() {
        base.Update();
        // The check fields start as null and a default rect, so the first Update with textures
        // assigned always recomputes; a null texture leaves its rect at its last value, which
        // starts as zero.
        if (checkContentTexture != contentTexture || checkContentTextureActive != contentTextureActive || checkContentRect != rect) {
            checkContentTexture = contentTexture;
            checkContentTextureActive = contentTextureActive;
            checkContentRect = rect;
            if(contentTexture) contentTextureRect = RectSupplier.FittingInsideWithoutRatioLost(contentTexture.width, contentTexture.height, rect);
            if(contentTextureActive) contentTextureActiveRect = RectSupplier.FittingInsideWithoutRatioLost(contentTextureActive.width, contentTextureActive.height, rect);
        }
    }

    protected override void DrawContent() {
        if (GUI.RepeatButton(rect, string.Empty, switched ? Layout.widgets_style_switcher_background_active : Layout.widgets_style_switcher_background) && !pressBlocker) {
            pressBlocker = true;
            if (!UserInteraction.areTherePrivileges || privilegeOverride) WidgetPressed();
        }
        // The normal texture is drawn when off, and also when on if there is no active texture to
        // replace it.
        if (contentTexture != null && (!switched || (switched && contentTextureActive == null))) {
            // A copy is made so that setting its background does not change the shared Layout
            // style.
            GUIStyle tempStyle = new GUIStyle(Layout.widgets_style_outline);
            tempStyle.normal.background = contentTexture;
            GUI.Label(contentTextureRect, string.Empty, tempStyle);
        }
        if (switched && contentTextureActive) {
            GUIStyle tempStyle = new GUIStyle(Layout.widgets_style_outline);
            tempStyle.normal.background = contentTextureActive;
            GUI.Label(contentTextureActiveRect, string.Empty, tempStyle);
        }
    }

    protected override void WidgetPressed() {
        switched = !switched;
        base.WidgetPressed();
    }

    /// <summary>
    /// With true, the toggle goes through WidgetPressed and sets wasPressed and currentlyInUse;
    /// with false, only the state flips, silently.
    /// </summary>
    public void Switch(bool actLikePressed) {
        if (actLikePressed) WidgetPressed(); else switched = !switched;
    }

}
