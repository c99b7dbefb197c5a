/*
 * Builds an info box whose title and content areas are supplied as delegates instead of through a
 * subclass. Callers assign the delegates through one of the SetMethods overloads. Each override
 * calls its delegate when one is set and otherwise draws nothing, except the title, which falls
 * back to the base title.
 */
using UnityEngine;
using System;

public class GenericInfoBox : InfoBox {
	
	public Func<string> getTitleFunction;
	public Action lateOnGUIFunction;
	public Action drawMainContentFunction;
	public Action drawPanelContentFunction;
	public Action drawAboveScrollableContentFunction;
	public Action drawBelowScrollableContentFunction;
	
	/// <summary>
	/// The shorter overloads forward to the six-parameter version and pass null for the delegates
	/// they omit, which clears any delegate set earlier.
	/// </summary>
	public void SetMethods(Func<string> getTitleFunction, Action drawMainContentFunction, Action drawPanelContentFunction){
		SetMethods(getTitleFunction, drawMainContentFunction, drawPanelContentFunction, null, null, null);
	}
	
	public void SetMethods(Func<string> getTitleFunction, Action drawMainContentFunction, Action drawPanelContentFunction, Action drawAboveScrollableContentFunction, Action drawBelowScrollableContentFunction){
		SetMethods(getTitleFunction, drawMainContentFunction, drawPanelContentFunction, drawAboveScrollableContentFunction, drawBelowScrollableContentFunction, null);
	}
	
	public void SetMethods(Func<string> getTitleFunction, Action drawMainContentFunction, Action drawPanelContentFunction, Action drawAboveScrollableContentFunction, Action drawBelowScrollableContentFunction, Action lateOnGUIFunction){
		this.getTitleFunction = getTitleFunction;
		this.drawMainContentFunction = drawMainContentFunction;
		this.drawPanelContentFunction = drawPanelContentFunction;
		this.drawAboveScrollableContentFunction = drawAboveScrollableContentFunction;
		this.drawBelowScrollableContentFunction = drawBelowScrollableContentFunction;
		this.lateOnGUIFunction = lateOnGUIFunction;
	}
	
	/// <summary>
	/// A null getTitleFunction keeps the base class title.
	/// </summary>
	protected override string GetTitle() {
		if(getTitleFunction != null){
			return getTitleFunction();
		}else{
			return base.GetTitle();
		}
	}
	
	/// <summary>
	/// LateOnGUI does nothing unless a delegate was set through the six-parameter overload or
	/// assigned directly.
	/// </summary>
	protected override void LateOnGUI() {
		if(lateOnGUIFunction != null){
			lateOnGUIFunction();
		}
	}
	
	protected override void DrawMainContent() {
		if(drawMainContentFunction != null){
			drawMainContentFunction();
		}
	}
	
	protected override void DrawPanelContent() {
		if(drawPanelContentFunction != null){
			drawPanelContentFunction();
		}
	}
	
	protected override void DrawAboveScrollableContent() {
		if(drawAboveScrollableContentFunction != null){
			drawAboveScrollableContentFunction();
		}
	}
	
	protected override void DrawBelowScrollableContent() {
		if(drawBelowScrollableContentFunction != null){
			drawBelowScrollableContentFunction();
		}
	}
	
	
}
