namespace AnimationOrTween
{
	/// <summary>
	/// When set to 'EnableThenPlay', the tween will enable the game object before playing it.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Tween will not enable/disable the target object.
		/// </summary>
		DoNothing = 0,
		/// <summary>
		/// Enable the target object when the animation begins.
		/// </summary>
		EnableThenPlay = 1,
	}
}
