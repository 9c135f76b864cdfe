using UnityEngine;

namespace antilunchbox
{
	/// <summary>
	/// An action to perform on an audio source target
	/// </summary>
	public enum AudioSourceAction
	{
		/// <summary>
		/// No action
		/// </summary>
		None = 0,
		
		/// <summary>
		/// Play the target once
		/// </summary>
		Play = 1,
		
		/// <summary>
		/// Play the target in a loop
		/// </summary>
		PlayLoop = 2,
		
		/// <summary>
		/// Play the target once, and then cap the audio source instance here
		/// (allows repeated playing of an audio source without having multiple
		/// instances).
		/// </summary>	
		PlayCapped = 3,
		
		/// <summary>
		/// Stop the target
		/// </summary>
		Stop = 4
	};
}
