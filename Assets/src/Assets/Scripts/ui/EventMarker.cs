/*
 * Marker with an extra icon button to the left of its text, which dispatches a named event.
 * Execute, reached through Marker.LateUpdate after the plain icon is clicked, makes the icon
 * clickable; Update then grows it with a bounce over closeDuration, and any new press shrinks it
 * again. While grown it draws as a styled button that dispatches eventName; while shrunk it is a
 * label-style button that queues Execute.
 */
using UnityEngine;

public class EventMarker : Marker
{
	public enum EventMarkerIcon
	{
		CAMERA
	}
	
	public string eventName;
	public EventMarkerIcon symbol;
	
	private bool eventIconClickable;
	
	private Rect eventIconRect;
	
	private float resizeButtonTime;
	
	private Texture2D icon;
    public override void UpdateBounds()
    {
        base.UpdateBounds();
        // Bounds are widened left to cover the icon, except while closing, when the base leaves
        // empty bounds.
        if (!closeRequest) // Taking into account the extra gui widget
            bounds.xMin = eventIconRect.xMin;
    }
	
	public override void Update ()
	{
		base.Update();
		if(close && !openUntilNextClick && !UserInteraction.areTherePrivileges)
		{
			// A closed marker loses its clickable icon unless it was reopened until the next click
			// or privileges are active.
			eventIconClickable = false;
		}
		
		if(eventIconClickable && resizeButtonTime < closeDuration)
		{
			// Time is divided by timeScale so the animation speed does not follow game time
			// scaling.
			resizeButtonTime = Mathf.Min(closeDuration, resizeButtonTime + Time.deltaTime / Time.timeScale);
		}
		else if(!eventIconClickable && resizeButtonTime > 0)
		{
			resizeButtonTime = Mathf.Max(0, resizeButtonTime - Time.deltaTime / Time.timeScale);
		}
		
		// Any press, including one on the icon itself, starts the shrink.
		if(Input.GetMouseButtonDown(0) && eventIconClickable)
		{
			eventIconClickable = false;
		}
		
		float sizeMultiplicator = 1.5f * Layout.userFontSizeExtraMultiplicator;
		
		// Lerps between a text-height square 5 pixels left of the text and one 1.5 times larger,
		// scaled by the user font multiplier, both kept flush with the text's top edge.
		eventIconRect = RectSupplier.Lerp(new Rect(textRect.xMin - textRect.height - 5, textRect.yMin, textRect.height, textRect.height), new Rect(textRect.xMin - textRect.height * sizeMultiplicator - 5, textRect.yMin, textRect.height * sizeMultiplicator, textRect.height * sizeMultiplicator), TransitionCS.Calc(TransitionCS.TYPES.bounce, eventIconClickable ? 0 : 1, resizeButtonTime / closeDuration));
		
		switch(symbol)
		{
		case EventMarkerIcon.CAMERA:
			icon = Layout.icon_marker_camera;
			break;
		}
	}
	
	public override void OnGUI()
	{
		if(alpha != 0 && actualClosePercent < 1)
		{
			if(resizeButtonTime > 0)
			{
				// Skipped while the rect is smaller than the button style's borders, so the early
				// growth frames draw nothing.
				if(eventIconRect.width > Layout.global_style_button.border.horizontal && eventIconRect.height > Layout.global_style_button.border.vertical)
				{
					if(GUI.RepeatButton(eventIconRect, icon, Layout.global_style_button) && !buttonBlocker && !GlobalControl.isPaused)
					{
						buttonBlocker = true;
						EventDispatcher.DispatchEvent(eventName);
					}
				}
			}
			else
			{
				if(GUI.RepeatButton(eventIconRect, icon, GUI.skin.label) && !buttonBlocker && !UserInteraction.areTherePrivileges)
				{
					buttonBlocker = true;
					// The request is handled in LateUpdate, which calls Execute and so grows the
					// icon.
					executeRequest = true;
				}
			}
		}
		base.OnGUI();
	}
	
	public override void Execute()
	{
		eventIconClickable = true;
		base.Execute();
	}
}
