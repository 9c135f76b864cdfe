/*
 * Destroys its game object on the first frame its AudioSource is not playing, including a source
 * that never started. If no source is assigned, it uses the one on the same object.
 */
using UnityEngine;
using NUtilities;

namespace NDestroyOnAudioEnd
{
	public class DestroyOnAudioEnd : MonoBehaviour
	{
		[SerializeField]
		private AudioSource audioSource;
		
		#region Monobehavior
		void Update()
		{
			if(this.audioSource == null)
			{
				this.audioSource = this.GetComponent<AudioSource>();
			}
			
			if( this.audioSource && !this.audioSource.isPlaying)
			{
				DestroyObject(this.gameObject);
			}
		}
		#endregion
	}
}
