namespace AnimationOrTween
{
	/// <summary>
	/// When played, animation can have an "end" or a "reverse" state.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// The values are signed, so Reverse and Forward are negations of each other and Toggle
		/// sits between them at zero.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
