/// <summary>
/// Two kinds of sound pocket, additive or subtractive, valued 0 and 1.
/// </summary>
public enum SoundPocketType
{
	Additive,
	Subtractive
}
