/*
 * Rescales the UIWidgets under this object so a layout made at sourceWidth by sourceHeight fits
 * targetWidget's current size.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResizeInRectangle : MonoBehaviour {
	[SerializeField]
	private float sourceWidth;
	[SerializeField]
	private float sourceHeight;
	
	[SerializeField]
	private UIWidget targetWidget;
	
	/// <summary>
	/// Parallel lists indexed in GetComponentsInChildren order, skipping targetWidget. Update walks
	/// the same order, so the set of child widgets must not change after Start.
	/// </summary>
	private List<float> childrenOriginalX, childrenOriginalY, childrenOriginalWidth, childrenOriginalHeight;
	
	void Start () {
		childrenOriginalX = new List<float>(); childrenOriginalY = new List<float>();
		childrenOriginalWidth = new List<float>(); childrenOriginalHeight = new List<float>();
		
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		foreach(UIWidget widget in widgets)
		{
			if(widget == targetWidget)
				continue;
			
			
			childrenOriginalX.Add(widget.transform.localPosition.x);
			childrenOriginalY.Add(widget.transform.localPosition.y);
			childrenOriginalWidth.Add(widget.width);
			childrenOriginalHeight.Add(widget.height);
		}
	}
	
	void Update()
	{
		// For example, a target 200 wide over a sourceWidth of 100 gives xScale 2, which turns a
		// widget first 30 wide into one 60 wide.
		float xScale = targetWidget.width / sourceWidth;
		float yScale = targetWidget.height / sourceHeight;
		
		int i = 0;
		
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		foreach(UIWidget widget in widgets)
		{
			if(widget == targetWidget)
				continue;
			
			widget.width = Mathf.RoundToInt(childrenOriginalWidth[i] * xScale);
			widget.height = Mathf.RoundToInt(childrenOriginalHeight[i] * yScale);
			
			// Only direct children of the target have their positions scaled, while deeper widgets
			// only get new sizes.
			if(widget.transform.parent == targetWidget.transform) {
				Vector3 position = widget.transform.localPosition;
				position.x = childrenOriginalX[i] * xScale;
				position.y = childrenOriginalY[i] * yScale;
				
				widget.transform.localPosition = position;
			}
			++i;
		}
	}
}
