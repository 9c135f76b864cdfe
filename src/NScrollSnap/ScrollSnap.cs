/*
 * Scrolls the UIScrollView on this object horizontally every frame by snapSpeed per second. For
 * example, snapSpeed 50 with a 0.02 s frame moves it 1 unit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NScrollSnap
{
	public class ScrollSnap : MonoBehaviour
	{
		[SerializeField]
		private float snapSpeed;
		
		[SerializeField]
		private List<Transform> snapObjects;

		private UIScrollView scrollView;

		private void Start ()
		{
			scrollView = GetComponent<UIScrollView>();
		}

		private void Update ()
		{
			float distance = Time.deltaTime * snapSpeed;

			scrollView.MoveAbsolute(new Vector3(distance, 0, 0));
		}
	}
}
