/*
 * Routes audio requests through the injected player facade. Plain 2D, 3D, voice-over and stop
 * calls pass straight through to it. Play with flags keeps one SchedulerAudio record per id and,
 * by its flags, stops it, cancels it, interrupts the current item, queues it or plays it at once.
 * Queued records count down in _scheduledItems, then move to _readyItems. A coroutine started in
 * the constructor waits the start delay, then each frame advances the timers and starts the
 * highest-priority ready item once the tracked sound has ended. Stopping a tracked item that has
 * the Repeat flag queues it again after its repeat delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Core.Audio
{
	/// <summary>
	/// Audio scheduler. Use this object to schedule sound playback using different conditions.
	/// Allows simple one shot sounds, looping sounds, sounds with priorities, sounds with delay, queued sounds, interruptions of higher/lower priority sounds and much more!
	/// This object also encapsulates default 2d and 3d playback for responsibility isolation.
	/// </summary>
	public class AudioScheduler : IAudioScheduler
	{
		private readonly float				_startDelay;
		/// <summary>
		/// Holds one record per audio id. Play reuses and overwrites that record, so the same
		/// reference sits in the waiting lists, and Stop or Cancel can remove it by identity.
		/// </summary>
		private readonly Dictionary<string, SchedulerAudio> _scheduleMap;
		/// <summary>
		/// Items whose Timer has not yet dropped below zero; UpdateScheduledItems moves them to
		/// _readyItems.
		/// </summary>
		private readonly List<SchedulerAudio> _scheduledItems;
		private readonly List<SchedulerAudio> _readyItems;

		/// <summary>
		/// The item last started from the ready list or by an interrupt, with its handle. The next
		/// ready item starts once the handle is null or no longer playing. Sounds started by the
		/// plain Play flag are not tracked here.
		/// </summary>
		private SchedulerAudio _playingScheduledItem;
		private IPlayingAudio  _playingAudio;

		private readonly IAudioPlayerFacade _audioPlayer;

		/// <summary>
		/// Initializes a new instance of the <see cref="AudioScheduler"/> class.
		/// </summary>
		/// <param name="audioPlayer">Audio player.</param>
		/// <param name="startDelay">Start delay when the update coroutine starts.</param>
		public AudioScheduler(IAudioPlayerFacade audioPlayer, float startDelay)
		{
			_audioPlayer  = audioPlayer;
			_startDelay   = startDelay;
			_scheduleMap  = new Dictionary<string, SchedulerAudio>();
			_scheduledItems = new List<SchedulerAudio>();
			_readyItems     = new List<SchedulerAudio>();

			// The coroutine starts only in play mode; outside it, queued items never advance.
			if (!Application.isPlaying)
			{
				return;
			}
			
			Branevia.Util.EventProxy.StartCoroutine(SchedulerCoroutine());
		}

		/// <inheritdoc />
		public void InitializeVoiceOverConfiguration()
		{
			_audioPlayer.InitializeVoiceOverConfiguration();
		}

		/// <inheritdoc />
		public void Play2DAndForget(string audioId)
		{
			_audioPlayer.Play2DAndForget(audioId);
		}

		/// <inheritdoc />
		public IPlayingAudio Play2D(string audioId, bool repeat)
		{
			return _audioPlayer.Play2D(audioId, repeat);
		}

		/// <inheritdoc />
		public void Play3DAndForget(string audioId, Vector3 position)
		{
			_audioPlayer.Play3DAndForget(audioId, position);
		}

		/// <inheritdoc />
		public IPlayingAudio Play3D(string audioId, Vector3 position, bool repeat)
		{
			return _audioPlayer.Play3D(audioId, position, repeat);
		}

		/// <inheritdoc />
		public void Play3DAndForget(string audioId, Transform follow)
		{
			_audioPlayer.Play3DAndForget(audioId, follow);
		}

		/// <inheritdoc />
		public IPlayingAudio Play3D(string audioId, Transform follow, bool repeat)
		{
			return _audioPlayer.Play3D(audioId, follow, repeat);
		}

		/// <inheritdoc />
		public void PlayVoiceOver(string eventName, string characterName)
		{
			_audioPlayer.PlayVoiceOver(eventName, characterName);
		}

		/// <inheritdoc />
		public void Stop(string audioId)
		{
			_audioPlayer.Stop(audioId);
		}

		/// <inheritdoc />
		public void StopAll()
		{
			_audioPlayer.StopAll();
		}

		/// <inheritdoc />
		public void Play(string audioId, AudioSchedulerFlags flags, AudioSchedulerParameters parameters)
		{
			SchedulerAudio schedulerAudio;

			if (_scheduleMap.TryGetValue(audioId, out schedulerAudio))
			{
				schedulerAudio.Flags      = flags;
				schedulerAudio.Parameters = parameters;
			}
			else
			{
				schedulerAudio = new SchedulerAudio
				{
					AudioId    = audioId,
					Flags      = flags,
					Parameters = parameters
				};

				_scheduleMap.Add(audioId, schedulerAudio);
			}

			HandleSchedulerAudio(schedulerAudio);
		}

		/// <summary>
		/// Positional takes precedence over Follow, and with neither flag the sound plays in 2D.
		/// Repeat is always false here because repetition comes from re-queueing in
		/// StopCurrentAudio.
		/// </summary>
		private IPlayingAudio Play(SchedulerAudio item)
		{
			if ((item.Flags & AudioSchedulerFlags.Positional) == AudioSchedulerFlags.Positional)
			{
				return Play3D(item.AudioId, item.Parameters.Position, false);
			}

			if ((item.Flags & AudioSchedulerFlags.Follow) == AudioSchedulerFlags.Follow)
			{
				return Play3D(item.AudioId, item.Parameters.Follow, false);
			}

			return Play2D(item.AudioId, false);
		}

		/// <summary>
		/// Flags are tested in a fixed order: Stop, Cancel, Interrupt, Queue with Play, then Play
		/// alone, so Stop|Play only stops. An interrupt that loses falls through to the queue and
		/// play checks.
		/// </summary>
		private void HandleSchedulerAudio(SchedulerAudio incomingAudio)
		{
			// Has stop flag: Stop the audio
			if ((incomingAudio.Flags & AudioSchedulerFlags.Stop) == AudioSchedulerFlags.Stop)
			{
				HandleStopFlag(incomingAudio);
				return;
			}

			// Has cancel flag: Cancel the audio call
			if ((incomingAudio.Flags & AudioSchedulerFlags.Cancel) == AudioSchedulerFlags.Cancel)
			{
				HandleCancelFlag(incomingAudio);
				return;
			}

			// Has interrupt flag: Check if playing audio has higher priority before playing the audio
			if ((incomingAudio.Flags & AudioSchedulerFlags.Interrupt) == AudioSchedulerFlags.Interrupt)
			{
				if (HandleInterruptFlag(incomingAudio))
				{
					return;
				}
			}

			// Has queue and play flag: Queue the audio
			if ((incomingAudio.Flags & (AudioSchedulerFlags.Queue | AudioSchedulerFlags.Play)) == (AudioSchedulerFlags.Queue | AudioSchedulerFlags.Play))
			{
				HandleQueueFlag(incomingAudio);
				return;
			}

			// Has play flag: Play the audio
			if ((incomingAudio.Flags & AudioSchedulerFlags.Play) == AudioSchedulerFlags.Play)
			{
				HandlePlayFlag(incomingAudio);
				return;
			}

			Debug.LogWarningFormat("[AudioScheduler::UpdateScheduledItem] Item flags could not be resolved for item '{0}'\n - Flags: {1}", incomingAudio.AudioId, incomingAudio.Flags);
		}

		private void HandleStopFlag(SchedulerAudio incomingAudio)
		{
			if (ReferenceEquals(_playingScheduledItem, incomingAudio))
			{
				StopCurrentAudio();
			}

			_scheduledItems.Remove(incomingAudio);
			_readyItems.Remove(incomingAudio);
		}

		private void HandleCancelFlag(SchedulerAudio incomingAudio)
		{
			_scheduledItems.Remove(incomingAudio);
			_readyItems.Remove(incomingAudio);
		}

		private bool HandleInterruptFlag(SchedulerAudio incomingAudio)
		{
			// A tie keeps the current item: if the playing priority is 3 and the incoming one is
			// 3, this returns false. When nothing is tracked, the incoming item interrupts at
			// once.
			if (_playingScheduledItem != null && _playingScheduledItem.Parameters.Priority >= incomingAudio.Parameters.Priority)
			{
				return false;
			}

			StopCurrentAudio();
			StartPlayingAudio(incomingAudio);

			return true;
		}

		private void HandleQueueFlag(SchedulerAudio incomingAudio)
		{
			QueueAudio(incomingAudio, incomingAudio.Parameters.StartDelay);
		}

		private void HandlePlayFlag(SchedulerAudio incomingAudio)
		{
			Play(incomingAudio);
		}

		/// <summary>
		/// A delay of zero or less skips the timer. The Contains check means that re-queueing an
		/// item that is already waiting keeps its existing timer.
		/// </summary>
		private void QueueAudio(SchedulerAudio schedulerAudio, float timer)
		{
			if (timer <= 0)
			{
				ReadyAudio(schedulerAudio);
			}
			else if (!_scheduledItems.Contains(schedulerAudio))
			{
				schedulerAudio.Timer = timer;
				_scheduledItems.Add(schedulerAudio);
			}
		}

		private void ReadyAudio(SchedulerAudio schedulerAudio)
		{
			if (!_readyItems.Contains(schedulerAudio))
			{
				_readyItems.Add(schedulerAudio);
			}
		}

		private IEnumerator SchedulerCoroutine()
		{
			yield return new WaitForSeconds(_startDelay);

			while (true)
			{
				UpdateScheduledItems();
				UpdateReadyItems();
				yield return null;
			}
		}

		private void UpdateScheduledItems()
		{
			for (int i = 0; i < _scheduledItems.Count; i++)
			{
				// Example: a delay of 0.5 at 0.2 s per frame goes 0.3, 0.1, -0.1, so the item
				// becomes ready on the third frame.
				_scheduledItems[i].Timer -= Time.deltaTime;
				if (_scheduledItems[i].Timer < 0)
				{
					_readyItems.Add(_scheduledItems[i]);
					// Decrementing i keeps the loop on the element that shifted into the removed
					// slot.
					_scheduledItems.RemoveAt(i--);
				}
			}
		}

		private void UpdateReadyItems()
		{
			if (_playingAudio == null || !_playingAudio.IsPlaying)
			{
				PlayNextReady();
			}
		}

		private void PlayNextReady()
		{
			if (_readyItems.Count <= 0)
			{
				return;
			}
			
			// The strict comparison picks the first of equal priorities: for [2, 5, 5], index 1 is
			// chosen.
			int priority = 0;
			for (int i = 0; i < _readyItems.Count; i++)
			{
				if (_readyItems[i].Parameters.Priority > _readyItems[priority].Parameters.Priority)
				{
					priority = i;
				}
			}

			SchedulerAudio playingItem = _readyItems[priority];
			_readyItems.RemoveAt(priority);

			StartPlayingAudio(playingItem);
		}

		private void StartPlayingAudio(SchedulerAudio scheduledAudio)
		{
			StopCurrentAudio();

			_playingScheduledItem = scheduledAudio;
			_playingAudio         = Play(scheduledAudio);
		}

		private void StopCurrentAudio()
		{
			if (_playingAudio != null)
			{
				_playingAudio.Stop();
				_playingAudio = null;
			}

			if (_playingScheduledItem == null)
			{
				return;
			}

			// Only items with Repeat and without Stop or Cancel are queued again. Play overwrites
			// a record's flags, so a later Stop or Cancel request for the same id also prevents
			// the repeat.
			if ((_playingScheduledItem.Flags & AudioSchedulerFlags.Repeat) == 0 || (_playingScheduledItem.Flags & (AudioSchedulerFlags.Stop | AudioSchedulerFlags.Cancel)) != 0)
			{
				return;
			}

			QueueAudio(_playingScheduledItem, _playingScheduledItem.Parameters.RepeatDelay);
			_playingScheduledItem = null;
		}

		/// <summary>
		/// Timer holds the seconds left while the item waits in _scheduledItems.
		/// </summary>
		private class SchedulerAudio
		{
			public string               AudioId;
			public AudioSchedulerFlags   Flags;
			public AudioSchedulerParameters Parameters;
			public float Timer;
		}
	}
}
