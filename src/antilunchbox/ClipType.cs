/*
 * Where a clip comes from: a direct AudioClip, the sound manager, or a group.
 */
namespace antilunchbox
{
	public enum ClipType
	{
		AudioClip = 0,
		ClipFromSoundManager,
		ClipFromGroup
	};
}
