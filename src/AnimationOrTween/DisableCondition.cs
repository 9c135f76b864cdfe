namespace AnimationOrTween
{
	/// <summary>
	/// When the animation finishes, the object can be told to disable itself.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Animation should disable the object when it's done.
		/// </summary>
		DisableAfterReverse = -1,
		/// <summary>
		/// Animation will not be affecting an active state.
		/// </summary>
		DoNotDisable = 0,
		/// <summary>
		/// Animation should disable the object when it's done.
		/// </summary>
		DisableAfterForward = 1,
	}
}
