using UnityEngine;

/// <summary>
/// Values are implicit and start at zero with DoNotDuck, so reordering changes each member's
/// integer value.
/// </summary>
public enum SoundDuckingSetting
{
	/// <summary>
	/// Both SFX and music are audible at their current levels.
	/// </summary>
	DoNotDuck,

	/// <summary>
	/// SFX audio is silenced to give prominence to the music.
	/// </summary>
	OnlyDuckSFX,

	/// <summary>
	/// Music audio is silenced to give prominence to the SFX.
	/// </summary>
	OnlyDuckMusic,

	/// <summary>
	/// Both SFX and Music are silenced.
	/// </summary>
	DuckAll
}
