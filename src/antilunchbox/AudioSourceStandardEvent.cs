using UnityEngine;

namespace antilunchbox
{
	/// <summary>
	/// Point to an enum describing a standard event
	/// </summary>
	public enum AudioSourceStandardEvent
	{
		/// <summary>
		/// Only OnStart is pinned to zero, and the rest follow declaration order, so an insertion
		/// renumbers them.
		/// </summary>
		OnStart = 0,
		OnVisible,
		OnInvisible,
		OnCollisionEnter,
		OnCollisionExit,
		OnTriggerEnter,
		OnTriggerExit,
		OnMouseEnter,
		OnMouseClick,
		OnEnable,
		OnDisable,
		OnCollisionEnter2D,
		OnCollisionExit2D,
		OnTriggerEnter2D, 
		OnTriggerExit2D,
		OnParticleCollision
	};
}
