/*
 * Exposes an inspector-filled list of BoxCollider2D components. The getter returns the list
 * itself, not a copy.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NCollisionGroup
{
	public class CollisionGroup : MonoBehaviour
	{
		[SerializeField]
		private List<BoxCollider2D> colliders;
		
		public List<BoxCollider2D> Colliders
		{
			get { return this.colliders; }
		}
	}
}
