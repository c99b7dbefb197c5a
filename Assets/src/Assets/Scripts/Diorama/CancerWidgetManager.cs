/*
 * Creates three widgets as components on this GameObject in Awake, makes the slider the switcher's
 * target, and lays them out each frame in Update from the current screen size. HideWidgets stores
 * the slider's visibility and value, which ShowWidgets and the hidden branch of Update then
 * restore.
 */
using UnityEngine;

public class CancerWidgetManager : EventDispatcher {
	BodyVitamitePool bodyVitaminePool;
	MicroNutrientSwitcher microNutrientSwitcher;
	MicroNutrientSlider microNutrientSlider;
	/// <summary>
	/// Holds the last manager whose Awake ran.
	/// </summary>
	public static CancerWidgetManager instance;
	float infoWidgetMarginLeft = 50;
	float switcherMarginBottom = 10;
	float relativeVitamineYPosition = 0.77f;
	float relativeSliderWidth = 0.4f;
	bool sliderShown;
	bool hidden;
	float oldSliderValue;

	public void HideWidgets(){
		sliderShown = microNutrientSlider.show;
		bodyVitaminePool.show = false;
		microNutrientSwitcher.show = false;
		microNutrientSlider.show = false;
		hidden = true;
		oldSliderValue = microNutrientSlider.sliderValue;
	}
	
	/// <summary>
	/// Before any HideWidgets call sliderShown is false, so the slider stays hidden here.
	/// </summary>
	public void ShowWidgets(){
		bodyVitaminePool.show = true;
		microNutrientSwitcher.show = true;
		microNutrientSlider.show = sliderShown;
		hidden = false;
	}

	public void Awake(){
		instance = this;

		bodyVitaminePool = gameObject.AddComponent<BodyVitamitePool>();
		microNutrientSwitcher = gameObject.AddComponent<MicroNutrientSwitcher>();
		microNutrientSlider = gameObject.AddComponent<MicroNutrientSlider>();

		microNutrientSlider.relativeBackgroundHeight = 0.4f;
		microNutrientSwitcher.widgetToSwitch = microNutrientSlider;
	}

	public void Update(){
		if (hidden) microNutrientSlider.sliderValue = oldSliderValue;

		infoWidgetMarginLeft = Screen.width * 0.04f;
		// Width is the widest of the three level labels plus 25 percent; the pool and switcher use
		// the larger of that and 6 percent of screen height. For example, an 80 px label gives
		// 100, a 1080 px screen gives 64.8, so size is 100.
		float width = Mathf.Max(Layout.widgets_style_description.CalcSize(new GUIContent(SystemTerm._low)).x,
		                        Layout.widgets_style_description.CalcSize(new GUIContent(SystemTerm._medium)).x,
		                        Layout.widgets_style_description.CalcSize(new GUIContent(SystemTerm._optimal)).x) * 1.25f;
		float height = Screen.height * 0.06f;
		float size = Mathf.Max(width, height);
		bodyVitaminePool.rect = new Rect(infoWidgetMarginLeft, Screen.height*relativeVitamineYPosition, size , height);
		
		microNutrientSwitcher.rect = new Rect(infoWidgetMarginLeft, Screen.height - height - switcherMarginBottom - microNutrientSwitcher.GetLabelHeight(), size, height);
		microNutrientSlider.rect = new Rect(microNutrientSwitcher.rect.xMax + Layout.leftPadding * 5, Screen.height - 0.03f * Screen.height - switcherMarginBottom - microNutrientSlider.GetLabelHeight(),
		                                    Screen.width * relativeSliderWidth - (microNutrientSwitcher.rect.xMax + Layout.leftPadding * 3), 0.025f * Screen.height);
	}
}
