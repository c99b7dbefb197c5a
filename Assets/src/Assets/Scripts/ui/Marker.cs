using UnityEngine;
using System.Collections.Generic;

public class MarkerHidingRectangle
{
    public Rect rect = new Rect();
}

/// <summary>
/// Screen label anchored to a world position. All markers share static lists, get GUI depth by
/// camera distance, fade in, and animate closing.
/// </summary>
public class Marker : GUITextObject
{

    // The marker display setting
    public static MarkerDisplayType displayMarkers = MarkerDisplayType.ALL;
    // The rectangles that hide overlapping markers
    private static List<MarkerHidingRectangle> markerHidingRectangles = new List<MarkerHidingRectangle>();
    // All existing markers
    public static List<Marker> markerList = new List<Marker>();
    // The hide value, decide if this marker is hide or not
    public bool hide;
    // Whether the marker must be closed
    public bool close;
    // Time for the fade-in animation
    private float fadeDuration = 0.2f;
    // The current time for the fade-in animation
    private float actualFadeTime = 0;
    // Time for the closing animation
    protected float closeDuration = 0.5f;
    protected bool closeRequest; // Variable to request the close animation
    protected bool openUntilNextClick; // After reaching the end of the closing animation, player can make it change to the open state until the next click
    protected float actualCloseTime = 0;
    protected float actualClosePercent = 0;
    private float closingPercentX = 0;
    private float closingPercentY = 0;
    // The icon rectangle
    private Rect iconRect = new Rect(0, 0, 16, 16);
    // The rectangle where the icon heads to
    private Rect iconHeadRect = new Rect(0, 0, 16, 16);
    // The text rectangle
    protected Rect textRect = new Rect(0, 0, 300, 40);
    // True if the marker needs to be displayed
    private bool drawMarker = false;
    // True if a collider is blocking the view between the camera and the marker
    private bool colliderHide = false;
    // True if the marker is behind the camera
    private bool behindCamera = false;
    // The display text
    protected string displayText;
    // The camera
    private Camera cam;
    // The transform of this object
    private Transform myTrans;
    // The transform of the camera
    private Transform camTrans;
    // The position of this object
    private Vector3 position;
    // The position of the camera
    private Vector3 camPosition;
    // The distance (in worldspace) from this marker to the camera
    [HideInInspector]
    public float distanceToCamera;
    // The alpha value
    protected float alpha;
    // The 2D screen position
    private Vector2 position2D;
    // You can set a static value to the screen coordinates. Use this only if the widget should follow something else.
    [HideInInspector]
    public bool forceScreenCoordinates = false;
    [HideInInspector]
    public Vector3 forcedScreenCoordinates = Vector3.zero;
    [HideInInspector]
    public int guiDepth = 100;
    public System.Action executeAction;

    protected bool executeRequest = false;
    protected bool buttonBlocker = false;

    /// <summary>
    /// Markers register only in Awake, so after this the existing ones are not listed again.
    /// </summary>
    public static void ResetLists()
    {
        markerHidingRectangles.Clear();
        markerList.Clear();
    }
    public static MarkerHidingRectangle[] GetMarkerHidingRectangles()
    {
        return markerHidingRectangles.ToArray();
    }
    public static void AddHidingRect(MarkerHidingRectangle markerHidingRectangle)
    {
        if (markerHidingRectangle != null)
        {
            markerHidingRectangles.Add(markerHidingRectangle);
        }
    }
    // Hide all markers
    public static void HideAllMarkers(bool hide)
    {
        foreach (Marker marker in markerList)
        {
            marker.hide = hide;
        }
    }
    public override void RefreshText()
    {
        base.RefreshText();
        if (Language.isRightToLeft)
        {
            Language.CheckForRightToLeftTitleAsText(ref _languageTerm);
        }
    }

    public static bool OverlapsWithHidingRectangles(Rect markerBounds)
    {
        foreach (MarkerHidingRectangle markerHidingRectangle in markerHidingRectangles)
        {
            if (RectSupplier.Overlap(markerHidingRectangle.rect, markerBounds))
            {
                return true;
            }
        }
        return false;
    }


    public override void Awake()
    {
        base.Awake();
        //Find the camera for fast access
        cam = Camera.main;

        //find the transforms for fast access
        myTrans = transform;
        // Camera.main must exist when Awake runs, or this throws.
        camTrans = cam.transform;
        markerList.Add(this);
    }

    public virtual void Update()
    {
        // Falls back to xmlID when there is no term.
        displayText = (languageTerm == LanguageTerm.emptyTerm) ? xmlID : languageTerm.title;

        if (Input.GetMouseButtonUp(0))
        {
            buttonBlocker = false;
        }

        if (displayMarkers == MarkerDisplayType.NONE)
        {
            drawMarker = false;
        }
        else
        {
            position = myTrans.position;
            camPosition = camTrans.position;
            //calculate the distance from the marker to the camera
            distanceToCamera = Vector3.Distance(camPosition, position);
            //check if a collider blocks the view
            colliderHide = Physics.Raycast(position, Vector3.Normalize(camPosition - position), Vector3.Distance(camPosition, position));
            //check if the marker is behind the camera
            if (!colliderHide)
            {
                // In view means the screen point lies strictly inside the screen and in front of
                // the camera (local z > 0).
                var pint = Camera.main.transform.InverseTransformPoint(transform.position);
                var screenPoint = Camera.main.WorldToScreenPoint(transform.position);
                bool isInView = 
                    (screenPoint.x > 0 && screenPoint.x < Screen.width) && 
                    (screenPoint.y > 0 && screenPoint.y < Screen.height) && 
                    pint.z > 0;
                
                behindCamera = !isInView;
            }


            //decide if this marker must be drawn (it isn't not blocked, not hided and not behind camera)
            drawMarker = !(colliderHide || hide || behindCamera);
        }

        // Uses the bounds from the previous Update, since UpdateBounds runs last. Zeroing the fade
        // time hides the marker at once instead of fading it out.
        if(OverlapsWithHidingRectangles(bounds)) // If the marker is overlapping with any hiding rectangle, it is set to invisible
        {
            drawMarker = false;
            actualFadeTime = 0;
        }
        
        //calculate the alpha value(fading when approaching)
        if (drawMarker && actualFadeTime < fadeDuration)
        {
            actualFadeTime = Mathf.Min(actualFadeTime + Time.deltaTime / Time.timeScale, fadeDuration);
        }
        else if (!drawMarker && actualFadeTime > 0)
        {
            actualFadeTime = Mathf.Max(actualFadeTime - Time.deltaTime / Time.timeScale, 0);
        }
        // Example: 0.1 s into the 0.2 s fade gives alpha 0.5.
        alpha = actualFadeTime / fadeDuration;


        //calculate the closing animation with a curve
        closeRequest = (openUntilNextClick) ? false : close;
        //animation of the alpha
        alpha *= Mathf.Lerp(1, 0.5f, actualClosePercent);

        if (closeRequest && actualCloseTime < closeDuration)
        {
            actualCloseTime = Mathf.Min(actualCloseTime + Time.deltaTime / Time.timeScale, closeDuration);
            actualClosePercent = actualCloseTime / closeDuration;

            closingPercentX = TransitionCS.Calc(TransitionCS.TYPES.elastic, 0, actualClosePercent);
            closingPercentY = TransitionCS.Calc(TransitionCS.TYPES.circ, 0, actualClosePercent);
        }
        else if (!closeRequest && actualCloseTime > 0)
        {
            // The percent is taken before the time is reduced. Reopening runs the curves with the
            // reversed setting.
            actualClosePercent = actualCloseTime / closeDuration;

            actualCloseTime = Mathf.Max(actualCloseTime - Time.deltaTime / Time.timeScale, 0);
            closingPercentX = TransitionCS.Calc(TransitionCS.TYPES.elastic, 1, actualClosePercent);
            closingPercentY = TransitionCS.Calc(TransitionCS.TYPES.bounce, 1, actualClosePercent);
        }
      
        position2D = forceScreenCoordinates? forcedScreenCoordinates : cam.WorldToScreenPoint(position);

        //calculate the rects
        iconRect.x = position2D.x;
        // GUI y grows downward while screen y grows upward. Example: height 1080, screen y 200,
        // icon 16 gives 864.
        iconRect.y = Screen.height - position2D.y - iconRect.height;

        // The head grows to 17 px as closing completes and is 0 when open.
        float headSize = 17 * closingPercentX;
        iconHeadRect.height = headSize;
        iconHeadRect.width = headSize;
        // The head is centred 13 px right of the icon's left edge and 4 px above its top.
        iconHeadRect.x = iconRect.x + 13 - iconHeadRect.width * 0.5f;
        iconHeadRect.y = iconRect.y - 4 - iconHeadRect.height * 0.5f;

        Vector2 textSize = Layout.marker_style_text.CalcSize(new GUIContent(displayText));
        // The text height collapses as closing progresses.
        textSize.y = textSize.y * ( 1 - closingPercentY);
        // The text is centred horizontally on the icon and sits just above it.
        textRect.x = iconRect.x - (textSize.x - iconRect.width) * 0.5f;
        textRect.y = iconRect.y - textSize.y + 1;
        textRect.width = textSize.x;
        textRect.height = textSize.y;

        UpdateBounds();
        // The flag is static, so the first LateUpdate of the frame sorts for all markers.
        sortMarkers = true;
    }

    private static bool sortMarkers = false;

    private static int ZSort(Marker marker1, Marker marker2)
    {
        return marker1.distanceToCamera.CompareTo(marker2.distanceToCamera);
    }
    
	/// <summary>
	/// Every marker renumbers all depths; the nearest marker gets the lowest depth and so draws on
	/// top.
	/// </summary>
	public void LateUpdate()
    {
		if (Input.GetMouseButtonDown(0))
        {
			// Any click ends openUntilNextClick, so the close animation can run again.
			openUntilNextClick = false;
		}
        if (sortMarkers) // Markers are stacked by their distance to the camera
        {
            sortMarkers = false;
            markerList.Sort(ZSort);
        }
        int markerCount = 0;
        foreach (Marker marker in markerList)
        {
            marker.guiDepth = 100 + markerCount++;
        }
		if(executeRequest) // Executed in LateUpdate, since opening new UI elements in OnGUI and immediately closing them in LateUpdate caused flickering
		{
			executeRequest = false;
			Execute();
		}
    }
    
    public override Rect GetBounds()
    {
        // Markers that are not drawn report empty bounds.
        return drawMarker ? bounds : new Rect();
    }

    public override void UpdateBounds()
    {
        if (closeRequest)
        {
            bounds = new Rect();
        }
        else
        { 
            Vector2 textSize = Layout.marker_style_text.CalcSize(new GUIContent(displayText));
            bounds = new Rect(textRect.x, textRect.y, textSize.x, textSize.y);
        }
    }

    public virtual void OnGUI()
    {
        //don't draw if the alpha is zero
        if (alpha == 0)
        {
            return;
        }
        
        if (UserInteraction.areTherePrivileges)
        {
            // While privileges are active, the marker buttons are shown disabled.
            GUI.enabled = false;
        }

        //cast the alpha value to the next GUI-rendering passes
        Layout.SetGUITransparency(alpha);
        
		GUI.depth = guiDepth;

        //Begin the group with the text
        GUI.BeginGroup(textRect);

        // buttonBlocker limits this to one request per press; Update clears it on mouse release.
        if (GUILayout.RepeatButton(displayText, Layout.marker_style_text))
        {
            if (!buttonBlocker)
            {
                buttonBlocker = true;
				executeRequest = true;
			}
        }

        Rect textButtonRect = GUILayoutUtility.GetLastRect();
        textButtonRect.y = textRect.y - Layout.screenFontRatio * (Layout.userFontSizeExtraMultiplicator - 1);
        textButtonRect.x = textRect.x;
        textButtonRect.height += Layout.screenFontRatio * (Layout.userFontSizeExtraMultiplicator - 1) * 2;

        //End the group with the text
        GUI.EndGroup();

        if (GUI.RepeatButton(iconRect, "", Layout.marker_style_icon_normal))
        {
            if (!buttonBlocker)
            {
                // Clicking the icon of a closed marker keeps it open until the next click.
                if (close)
                {
                    openUntilNextClick = true;
                    buttonBlocker = true;
                }
				executeRequest = true;
			}
        }

        if (close)
        {
            if (GUI.RepeatButton(iconHeadRect, "", Layout.marker_style_icon_head))
            {
                if (!buttonBlocker)
                {
                    if (close)
                    {
                        openUntilNextClick = true;
                        buttonBlocker = true;
                    }
					executeRequest = true;
				}
            }
        }
		CoreModules.AddDisplayTermEdit(new Vector2(iconRect.x, iconRect.y), languageTerm, true, false);
    }

    // The unique function for each marker
    public virtual void Execute()
    {
        // Shows the term in the info box first, then runs the optional action.
        if(MainInfoBox.instance)
            MainInfoBox.instance.languageTermRequest = languageTerm;
        if(executeAction != null)
        {
            executeAction();
        }
    }
}
