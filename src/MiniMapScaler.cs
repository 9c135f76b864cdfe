/*
 * Sets this object's scale once at start: (1.2, 1.2, 1) when the screen width matches one of five
 * listed values, otherwise 0.8 on every axis.
 */
using UnityEngine;

public class MiniMapScaler : MonoBehaviour
{
	private void Start ()
	{
		if (Screen.width == 960 || Screen.width == 480 || Screen.width == 1136 || Screen.width == 1334 || Screen.width == 1920) {
			this.gameObject.transform.localScale = new Vector3(1.2f,1.2f,1);
		} else {
			this.gameObject.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
		}
	}
}
