/*
 * Destroys its GameObject after a countdown, or once its AudioSource has played and then stopped.
 * Start caches the source, and Update applies the chosen mode each frame.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.Scripts
{
	[RequireComponent( typeof(AudioSource) )]
	public class SelfDestructiveAudioSource : MonoBehaviour
	{
		private AudioSource audioSource;
		public EDestructiveType DestructiveType;
		[Tooltip( "GameObject is self-destroyed after 'Timer' seconds" )]
		public float TimeToDestroy;
		private bool _startedPlaying;
		
		private void SelfDestroy()
		{
			if ( audioSource != null )
			{
				audioSource.Stop();
			}

			Destroy( gameObject );
		}
		private void Start()
		{
			audioSource = GetComponent<AudioSource>();
		}
		
		private void Update()
		{
			if ( audioSource == null )
				return;
			
			// This latch stays true once playback is seen, so a source that never plays is never
			// destroyed in stop mode.
			_startedPlaying = _startedPlaying || audioSource.isPlaying;
			
			switch ( DestructiveType )
			{
				// The countdown starts at the first Update, not when audio begins. For example, a
				// TimeToDestroy of 2 destroys the object about two seconds in.
				case EDestructiveType.SelfDestroyOnTimer:
					// Start counting down immediately.
					TimeToDestroy -= Time.deltaTime;
					
					// Self-destroy once the timer has run out
					if (TimeToDestroy <= 0 )
						SelfDestroy();
					break;
				case EDestructiveType.SelfDestroyOnStop:
					_startedPlaying = _startedPlaying || audioSource.isPlaying;
					if ( _startedPlaying && !audioSource.isPlaying )
						SelfDestroy();
					break;
			}
		}
		
		public enum EDestructiveType
		{
			/// <summary>
			/// No switch case matches this value, so Update does nothing.
			/// </summary>
			DoNotSelfDestroy,
			SelfDestroyOnTimer,
			SelfDestroyOnStop,
		}
	}
}
