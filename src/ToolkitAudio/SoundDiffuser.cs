/*
 * Plays sounds from a pool of AudioSource components it adds to its own GameObject: a main queue,
 * plus a sub-layer queue with one source per layered mixer group. Play dequeues a source, and
 * PlayInternal configures and starts it, then registers it in the playing list and in a
 * clip-to-sources map. Update frees sources that stopped or were destroyed, and advances volume
 * fades. Freed sources go back to the queue matching the set their clip was played from. Init must
 * run after Awake, which creates the queues.
 */
using System;
using System.Collections.Generic;
using GarraRel.Utility.Extensions;
using UnityEngine;
using UnityEngine.Audio;

namespace ToolkitAudio
{
	public class SoundDiffuser : MonoBehaviour
	{
		/// <summary>
		/// One active volume fade on one source, interpolating from mInitialVolume to mTargetVolume
		/// as mTime goes from 0 to 1.
		/// </summary>
		private class PlayingSoundSettings
		{
			public AudioSource mAudioSource;
			public float mTargetVolume;
			public float mTime;
			public float mTimeToLerp;
			public float mInitialVolume;
		}

		private const string TAG = "SoundDiffuser";

		private uint mNbAudioSource;
		private bool mIsAutoIncrease;
		private AudioMixerGroup mMixerGroup;
		private AudioMixerGroup[] mLayeredMixerGroups;

		private Queue<AudioSource> mAvailableAudioSource;
		private Queue<AudioSource> mAvailableSubLayerAudioSources;
		private List<AudioSource> mPlayingAudioSource;

		/// <summary>
		/// Clips started through the main queue or PlayOn, and clips started through the sub-layer
		/// queue; FreeAudioSource uses them to pick which queue a freed source returns to.
		/// </summary>
		private readonly HashSet<AudioClip> mPlayingMainSounds = new HashSet<AudioClip>();
		private readonly HashSet<AudioClip> mPlayingSubLayerSounds = new HashSet<AudioClip>();

		/// <summary>
		/// Every source currently playing each clip; the same clip can be on several sources at
		/// once, and an entry is removed once its list empties.
		/// </summary>
		private readonly Dictionary<AudioClip, List<AudioSource>> mUsedAudioSourceMap = new Dictionary<AudioClip, List<AudioSource>>();
		private readonly List<PlayingSoundSettings> mPlayingSoundSettings = new List<PlayingSoundSettings>();

		private void Awake()
		{
			mPlayingAudioSource = new List<AudioSource>();
			mAvailableAudioSource = new Queue<AudioSource>();
			mAvailableSubLayerAudioSources = new Queue<AudioSource>();
		}

		/// <summary>
		/// Requires aLayeredMixerGroups to be non-null, since the pool builder reads its length; a
		/// count of zero leaves the main queue empty unless auto-increase is on.
		/// </summary>
		public void Init(string aName, uint aNbAudioSource, bool aIsAutoIncrease, AudioMixerGroup aMixerGroup, AudioMixerGroup[] aLayeredMixerGroups)
		{
			gameObject.name = aName;
			mNbAudioSource = aNbAudioSource;
			mIsAutoIncrease = aIsAutoIncrease;
			mMixerGroup = aMixerGroup;
			mLayeredMixerGroups = aLayeredMixerGroups;

			CreateAudioSourcePool();
		}

		private void CreateAudioSourcePool()
		{
			for(int i = 0; i < mNbAudioSource; i++)
			{
				CreateAudioSource(mMixerGroup);
			}

			for(int i = 0; i < mLayeredMixerGroups.Length; i++)
			{
				CreateAudioSource(mLayeredMixerGroups[i], aIsSubLayer: true);
			}
		}

		private void CreateAudioSource(AudioMixerGroup aMixerGroup, bool aIsSubLayer = false)
		{
			// Sources are components on this GameObject, which is how FreeAudioSource tells pooled
			// sources from external ones passed to PlayOn.
			AudioSource lAudioSource = gameObject.AddComponent<AudioSource>();
			lAudioSource.playOnAwake = false;

			if(aMixerGroup)
			{
				lAudioSource.outputAudioMixerGroup = aMixerGroup;
			}

			if(aIsSubLayer)
			{
				mAvailableSubLayerAudioSources.Enqueue(lAudioSource);
			}
			else
			{
				mAvailableAudioSource.Enqueue(lAudioSource);
			}
		}

		private void FreeAudioSource(AudioSource aSource)
		{
			// Drops any fade first, so Update never writes volume to a source that has left the
			// playing set.
			mPlayingSoundSettings.RemoveAll(aSettings => aSettings.mAudioSource == aSource);

			// A destroyed source has no readable clip, so its map entry is found by scanning
			// instead of by clip.
			if(aSource == null)
			{
				UnregisterAudioSource(aSource);
				mPlayingAudioSource.Remove(aSource);
				return;
			}

			AudioClip lClip = aSource.clip;

			UnregisterClip(lClip, aSource);
			mPlayingAudioSource.Remove(aSource);
			aSource.Stop();

			// Only pooled sources are requeued; an external PlayOn source is stopped and untracked
			// but left to its owner.
			if(aSource.gameObject == this.gameObject)
			{
				if(IsPlayingOnSubLayer(lClip))
				{
					mPlayingSubLayerSounds.Remove(lClip);
					mAvailableSubLayerAudioSources.Enqueue(aSource);
				}
				else
				{
					// Resets the bus that a custom SoundInfo bus may have replaced; sub-layer
					// sources are requeued with their bus unchanged.
					aSource.outputAudioMixerGroup = mMixerGroup;
					mAvailableAudioSource.Enqueue(aSource);
				}

				aSource.clip = null;
			}

			// Once no source still plays the clip, it leaves the main set.
			if(GetAudioSources(lClip) == null)
			{
				mPlayingMainSounds.Remove(lClip);
			}
		}

		public AudioSource Play(SoundInfo aSoundInfo, bool aIsSubLayer = false)
		{
			Queue<AudioSource> lSourceQueue = aIsSubLayer ? mAvailableSubLayerAudioSources : mAvailableAudioSource;
			HashSet<AudioClip> lPlayingSoundSet = aIsSubLayer ? mPlayingSubLayerSounds : mPlayingMainSounds;

			//NOTE: we don't want to auto instantiate sublayers
			if(!aIsSubLayer)
			{
				// Only one source is added per call, and only when the main queue is empty; when
				// no source is free the call returns null.
				if(lSourceQueue.Count == 0 && mIsAutoIncrease)
				{
					CreateAudioSource(mMixerGroup);
				}
			}

			if(lSourceQueue.Count > 0)
			{
				AudioSource lSelectableSource = lSourceQueue.Dequeue();
				PlayInternal(aSoundInfo, lSelectableSource);
				lPlayingSoundSet.Add(aSoundInfo.m_Clip);
				return lSelectableSource;
			}

			return null;
		}

		public void PlayOn(SoundInfo aSoundInfo, AudioSource aAudioSource, bool aIs3D)
		{
			PlayInternal(aSoundInfo, aAudioSource);
			mPlayingMainSounds.Add(aSoundInfo.m_Clip);

			aAudioSource.spatialBlend = aIs3D ? 1 : 0;
		}

		public void Stop()
		{
			for(int i = mPlayingAudioSource.Count - 1; i >= 0; i--)
			{
				FreeAudioSource(mPlayingAudioSource[i]);
			}
		}

		public void Stop(SoundInfo aSoundInfo)
		{
			List<AudioSource> lAudioSources = GetAudioSources(aSoundInfo.m_Clip);
			if(lAudioSources != null)
			{
				// Copies the list because FreeAudioSource removes entries from this same list
				// while it is being walked.
				new List<AudioSource>(lAudioSources).ForEach(FreeAudioSource);
			}
		}

		public void Pause(SoundInfo aSoundInfo)
		{
			List<AudioSource> lAudioSources = GetAudioSources(aSoundInfo.m_Clip);
			if(lAudioSources != null)
			{
				lAudioSources.ForEach((aSource) =>
				{
					aSource.Pause();
				});
			}
		}

		public void Resume(SoundInfo aSoundInfo)
		{
			List<AudioSource> lAudioSources = GetAudioSources(aSoundInfo.m_Clip);
			if(lAudioSources != null)
			{
				lAudioSources.ForEach((aSource) =>
				{
					aSource.UnPause();
				});
			}
		}

		public void SetVolume(SoundInfo aSoundInfo, float aVolume, float aTime = 0)
		{
			List<AudioSource> lAudioSources = GetAudioSources(aSoundInfo.m_Clip);
			if(lAudioSources != null)
			{
				lAudioSources.ForEach((aSource) =>
				{
					SetVolume(aSource, aVolume, aTime);
				});
			}
		}

		private void PlayInternal(SoundInfo aSoundInfo, AudioSource aSource)
		{
			aSource.clip = aSoundInfo.m_Clip;
			aSource.loop = aSoundInfo.m_IsLooping;
			aSource.volume = aSoundInfo.m_Volume;

			if(aSoundInfo.m_CustomAudioBus != null)
			{
				aSource.outputAudioMixerGroup = aSoundInfo.m_CustomAudioBus;
			}

			// A variation of 0.2, for example, gives a random pitch between 0.8 and 1.2; zero or
			// negative resets pitch to 1.
			if(aSoundInfo.m_PitchVariation > 0)
			{
				float lRangeMin = 1.0f - aSoundInfo.m_PitchVariation;
				float lRangeMax = 1.0f + aSoundInfo.m_PitchVariation;
				float lRandomPitch = UnityEngine.Random.Range(lRangeMin, lRangeMax);
				aSource.pitch = lRandomPitch;
			}
			else
			{
				aSource.pitch = 1f;
			}

			mPlayingAudioSource.Add(aSource);
			RegisterClip(aSoundInfo.m_Clip, aSource);
			aSource.Play();
		}

		private void SetVolume(AudioSource aAudioSource, float aVolume, float aTime = 0)
		{
			//Is instant set
			if(aTime == 0.0f)
			{
				aAudioSource.volume = aVolume;
			}
			else
			{
				// A new fade on a source that already has one reuses its entry, restarting from
				// the current volume instead of running a second lerp.
				PlayingSoundSettings lSoundSettings = null;
				for(int i = 0; i < mPlayingSoundSettings.Count; i++)
				{
					if(mPlayingSoundSettings[i].mAudioSource == aAudioSource)
					{
						lSoundSettings = mPlayingSoundSettings[i];
						break;
					}
				}

				if(lSoundSettings == null)
				{
					lSoundSettings = new PlayingSoundSettings()
					{
						mAudioSource = aAudioSource
					};
					mPlayingSoundSettings.Add(lSoundSettings);
				}

				lSoundSettings.mInitialVolume = aAudioSource.volume;
				lSoundSettings.mTargetVolume = aVolume;
				lSoundSettings.mTime = 0;
				lSoundSettings.mTimeToLerp = aTime;
			}
		}

		public void SetPitch(SoundInfo aSoundInfo, float aPitch)
		{
			List<AudioSource> lAudioSources = GetAudioSources(aSoundInfo.m_Clip);
			if(lAudioSources != null)
			{
				lAudioSources.ForEach((aSource) =>
				{
					aSource.pitch = aPitch;
				});
			}
		}

		public bool IsPlaying(SoundInfo aSoundInfo)
		{
			List<AudioSource> lAudioSources = GetAudioSources(aSoundInfo.m_Clip);
			return lAudioSources != null && lAudioSources.Any(aSource => aSource.isPlaying);
		}

		public bool IsPlaying()
		{
			return mPlayingAudioSource.Count > 0;
		}

		public void Update()
		{
			// Walks backwards because FreeAudioSource removes the current element from this list.
			for(int i = mPlayingAudioSource.Count - 1; i >= 0; i--)
			{
				if(mPlayingAudioSource[i] == null || !mPlayingAudioSource[i].isPlaying)
				{
					FreeAudioSource(mPlayingAudioSource[i]);
				}
			}

			for(int i = mPlayingSoundSettings.Count - 1; i >= 0; i--)
			{
				PlayingSoundSettings lSoundSettings = mPlayingSoundSettings[i];
				// Progress grows by frame time divided by the duration: with a 2 s fade and 0.5 s
				// frames it goes 0.25, 0.5, 0.75, 1, and Lerp clamps any overshoot.
				lSoundSettings.mTime += Time.deltaTime / lSoundSettings.mTimeToLerp;
				lSoundSettings.mAudioSource.volume = Mathf.Lerp(lSoundSettings.mInitialVolume, lSoundSettings.mTargetVolume, lSoundSettings.mTime);

				if(lSoundSettings.mTime >= 1)
				{
					mPlayingSoundSettings.RemoveAt(i);
				}
			}
		}

		private bool IsPlayingOnSubLayer(AudioClip aClip)
		{
			// A clip counts as sub-layer only if it is not also in the main set, so a source for a
			// clip played both ways goes back to the main queue.
			return !mPlayingMainSounds.Contains(aClip) && mPlayingSubLayerSounds.Contains(aClip);
		}

		private void RegisterClip(AudioClip aClip, AudioSource aAudioSource)
		{
			List<AudioSource> lAudioSources;
			if(!mUsedAudioSourceMap.TryGetValue(aClip, out lAudioSources))
			{
				lAudioSources = new List<AudioSource>();
				mUsedAudioSourceMap.Add(aClip, lAudioSources);
			}

			lAudioSources.Add(aAudioSource);
		}

		private void UnregisterClip(AudioClip aClip, AudioSource aAudioSource)
		{
			List<AudioSource> lAudioSources;
			if(mUsedAudioSourceMap.TryGetValue(aClip, out lAudioSources) && lAudioSources != null)
			{
				lAudioSources.Remove(aAudioSource);
			}

			if(lAudioSources == null || lAudioSources.Count == 0)
			{
				mUsedAudioSourceMap.Remove(aClip);
			}
		}

		private void UnregisterAudioSource(AudioSource aAudioSource)
		{
			AudioClip lFoundClip = null;
			foreach(KeyValuePair<AudioClip,List<AudioSource>> lPair in mUsedAudioSourceMap)
			{
				IList<AudioSource> lSources = lPair.Value;

				// Stops at the first list that becomes empty and removes only that clip's entry.
				if(lSources.Remove(aAudioSource) && lSources.Count == 0)
				{
					lFoundClip = lPair.Key;
					break;
				}
			}

			if(lFoundClip != null)
			{
				mUsedAudioSourceMap.Remove(lFoundClip);
			}
		}

		/// <summary>
		/// Null when the clip has no registered sources, which callers treat as nothing playing.
		/// </summary>
		private List<AudioSource> GetAudioSources(AudioClip aClip)
		{
			List<AudioSource> lSources;
			mUsedAudioSourceMap.TryGetValue(aClip, out lSources);
			return lSources;
		}
	}
}
