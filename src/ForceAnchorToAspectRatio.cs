/*
 * Each frame, rewrites the absolute offset of one chosen anchor of the widget on this object so
 * its size matches aspectRatio (width over height) measured against the opposite side.
 */
using UnityEngine;

public class ForceAnchorToAspectRatio : MonoBehaviour {
	public enum EAnchorType {
		LEFT,
		RIGHT,
		BOTTOM,
		TOP
	}
	
	[SerializeField]
	private EAnchorType anchor;

	[SerializeField]
	private float aspectRatio;
	
	private void Update () {
		UIWidget widget = GetComponent<UIWidget>();
		
		switch(anchor) {
		case EAnchorType.LEFT:		
			// For example, height 100, aspectRatio 1.5 and a right offset of 0 give a left offset
			// of -150.
			widget.leftAnchor.absolute = -Mathf.RoundToInt(aspectRatio * widget.height) + widget.rightAnchor.absolute;
			break;
		case EAnchorType.RIGHT:
			widget.rightAnchor.absolute = Mathf.RoundToInt(aspectRatio * widget.height) + widget.leftAnchor.absolute;
			break;
		case EAnchorType.BOTTOM:		
			widget.bottomAnchor.absolute = -Mathf.RoundToInt(widget.width / aspectRatio) + widget.topAnchor.absolute;
			break;
		case EAnchorType.TOP:			
			widget.topAnchor.absolute = Mathf.RoundToInt(widget.width / aspectRatio) + widget.bottomAnchor.absolute;
			break;
		default:
			break;
		}
	}
}
