/*
 * Singleton front end that looks up sounds by name and forwards each call to the SoundDiffuser at
 * index (int)SoundInfo.m_Type. Init loads bank entries and snapshots into name-keyed dictionaries,
 * then creates one child diffuser per configured entry. Every diffuser is updated from this
 * Update. Layered groups play several sounds on sub-layer sources and are tracked by name until
 * released. Unknown sound names are ignored.
 */
using System;
using System.Collections.Generic;
using GarraRel;
using GarraRel.Utility.Extensions;
using UnityEngine;
using UnityEngine.Audio;

namespace ToolkitAudio
{
	public class SoundManager : MonoSingleton<SoundManager> 
	{
		[Serializable]
		public class SSoundDiffuserInfo
		{
			[HideInInspector]
			public string m_Name;
	
			public uint m_NbAudioSource;
			public bool m_IsAutoIncrease = false;
			public AudioMixerGroup m_MixerGroup;
			public AudioMixerGroup[] m_SubLayerMixerGroups;
		}

		[Serializable]
		public class SSnapshot
		{
			[HideInInspector]
			public string m_Name;

			public AudioMixerSnapshot m_Snapshot;
			public float m_Delay = 0.0f;
		}

		private const string TAG = "SoundManager";

		[SerializeField]
		private AudioMixer m_Mixer;

		[Header("Banks")]
		[SerializeField]
		private List<SOAudioBank> m_Banks;

		[Header("Diffusers")]
		[SerializeField]
		private List<SSoundDiffuserInfo> m_SoundDiffuserList;

		[Header("Snapshots")]
		[SerializeField]
		private List<SSnapshot> m_SnapshotList;

		[Header("Config")] 
		[SerializeField]
		private float m_DecibelMin = -80;

		private Dictionary<string, SoundInfo> m_SoundDict;
		private Dictionary<string, SSnapshot> m_SnapshotDict;

		private List<SoundDiffuser> mDiffuser;
		private AudioListener m_CurrentAudioListener;

		private readonly List<LayeredAudioGroup> mLayeredPlayGroups = new List<LayeredAudioGroup>();

		protected override void Init()
		{
			LoadInitialBank();
			LoadSnapshot();

			CreateSoundDiffuser();
		}

		private void LoadInitialBank()
		{
			m_SoundDict = new Dictionary<string, SoundInfo>();

			foreach(SOAudioBank lBank in m_Banks)
			{
				// When several banks hold the same name, the first one loaded wins and later
				// duplicates are skipped.
				foreach(SoundInfo lInfo in lBank)
				{
					if(!m_SoundDict.ContainsKey(lInfo.name))
					{
						m_SoundDict.Add(lInfo.name, lInfo);
					}
				}
			}
		}

		private void LoadSnapshot()
		{
			m_SnapshotDict = new Dictionary<string, SSnapshot>();

			foreach(SSnapshot lSnapshot in m_SnapshotList)
			{
				// Snapshots are keyed by the mixer snapshot asset's name, not by m_Name;
				// duplicates keep the first.
				string lSnapshotName = lSnapshot.m_Snapshot.name;

				if(!m_SnapshotDict.ContainsKey(lSnapshotName))
				{
					m_SnapshotDict.Add(lSnapshotName, lSnapshot);
				}
			}
		}

		private void CreateSoundDiffuser()
		{
			mDiffuser = new List<SoundDiffuser>();

			for(int i = 0; i < m_SoundDiffuserList.Count; i++)
			{
				GameObject lObject = new GameObject();
				SoundDiffuser lDiffuser = lObject.AddComponent<SoundDiffuser>();
				// The diffuser at position i is named after EAudioType value i, and every lookup
				// indexes mDiffuser by the sound's type, so the configured list order must match
				// the enum order.
				lDiffuser.Init(((EAudioType)i).ToString(), m_SoundDiffuserList[i].m_NbAudioSource, m_SoundDiffuserList[i].m_IsAutoIncrease, m_SoundDiffuserList[i].m_MixerGroup, m_SoundDiffuserList[i].m_SubLayerMixerGroups);
				lDiffuser.transform.SetParent(transform);

				mDiffuser.Add(lDiffuser);
			}
		}

		public void ApplySnapshot(string aSnapshotName, float aDelay = -1)
		{
			if(m_SnapshotDict.ContainsKey(aSnapshotName))
			{
				SSnapshot lSnapshotInfo = m_SnapshotDict[aSnapshotName];

				// A negative delay, including the default, falls back to the delay configured for
				// that snapshot.
				if(aDelay < 0)
				{
					aDelay = lSnapshotInfo.m_Delay;
				}

				ApplySnapshot(lSnapshotInfo.m_Snapshot, aDelay);
			}
		}

		public void ApplySnapshot(AudioMixerSnapshot aSnapshot, float aDelay = -1)
		{
			aSnapshot.TransitionTo(aDelay);
		}

		public void SetMasterVolume(float aVolume)
		{
			float lDecibel = ConvertVolumeToDecibel(aVolume);
			m_Mixer.SetFloat("MasterVolume", lDecibel);
		}

		public void SetMixerVolume(EAudioType aType, float aVolume)
		{
			float lDecibel = ConvertVolumeToDecibel(aVolume);
			// The exposed mixer parameter name is the enum value's name followed by Volume.
			m_Mixer.SetFloat(aType + "Volume", lDecibel);
		}

		public void SetVolume(string aSoundName, float aVolume, bool aIsUpdateSoundInfo = false, float aTime = 0)
		{
			SoundInfo lSound = GetSoundInfo(aSoundName);
			if(lSound != null)
			{
				// The diffuser receives the clamped value, while the stored SoundInfo volume, when
				// requested, takes aVolume as passed.
				float lPercent = Mathf.Clamp(aVolume, 0, 1);
				
				if(aIsUpdateSoundInfo)
				{
					lSound.m_Volume = aVolume;
				}
				
				mDiffuser[(int)lSound.m_Type].SetVolume(lSound, lPercent, aTime);
			}
		}

		public void SetPitch(string aSoundName, float aPitch)
		{
			SoundInfo lSound = GetSoundInfo(aSoundName);
			if(lSound != null)
			{
				mDiffuser[(int)lSound.m_Type].SetPitch(lSound, aPitch);
			}
		}

		public void Play(string aSoundName)
		{
			PlayInternal(aSoundName, aIsSubLayer: false);
		}
		
		public LayeredAudioGroup PlayLayered(string aGroupName, string[] aSoundNames, AudioMixerGroup[] aAudioMixerGroups)
		{
			return PlayLayered<LayeredAudioGroup>(aGroupName, aSoundNames, aAudioMixerGroups);
		}

		public LayeredAudioGroup PlayLayered(SOLayeredAudioGroup aLayerSoundGroup)
		{
			return PlayLayered<LayeredAudioGroup>(aLayerSoundGroup);
		}

		public T PlayLayered<T>(string aGroupName, string[] aSoundNames, AudioMixerGroup[] aAudioMixerGroups) where T : LayeredAudioGroup
		{
			// Each sound needs a matching mixer group, so arrays of unequal length return null
			// without playing anything.
			if(aSoundNames.Length != aAudioMixerGroups.Length)
			{
				return null;
			}

			LayeredAudioGroup lGroup = GetLayeredAudioGroup(aGroupName);

			//NOTE: check if group already exist
			if(lGroup != null)
			{
				// An existing group with this name is returned as is, without playing the new
				// sounds; the cast throws if that group is not a T.
				return (T)lGroup;
			}
			else
			{
				lGroup = Activator.CreateInstance<T>();
				lGroup.Name = aGroupName;
				lGroup.SoundManager = this;

				//NOTE: play each sounds of a group
				for(int i = 0; i < aSoundNames.Length; i++)
				{
					// Each sound is played on a sub-layer source and handed to the group with its
					// mixer group; the SoundInfo passed is null for an unknown name.
					lGroup.AddSound(PlayInternal(aSoundNames[i], aIsSubLayer: true), aAudioMixerGroups[i]);
				}

				mLayeredPlayGroups.Add(lGroup);
			}

			return (T)lGroup;
		}

		public T PlayLayered<T>(SOLayeredAudioGroup aLayerSoundGroup) where T : LayeredAudioGroup
		{
			return PlayLayered<T>(aLayerSoundGroup.name, aLayerSoundGroup.SoundNames, aLayerSoundGroup.AudioMixerGroups);
		}

		public void PlayRandom(params string[] aSoundNames)
		{
			if(aSoundNames.Length == 0)
			{
				return;
			}

			// The integer overload of Random.Range excludes the upper bound, so any index from 0
			// to Length-1 can be picked.
			int lRandomIndex = UnityEngine.Random.Range(0, aSoundNames.Length);
			Play(aSoundNames[lRandomIndex]);
		}

		public void PlayOn(string aSoundName, AudioSource aAudioSource, bool aIs3D = true)
		{
			SoundInfo lSound = GetSoundInfo(aSoundName);
			if(lSound != null)
			{
				// The caller's source keeps its owner; the diffuser stops tracking it when it
				// finishes but does not pool it.
				mDiffuser[(int)lSound.m_Type].PlayOn(lSound, aAudioSource, aIs3D);
			}
		}

		public void Stop(string aSoundName)
		{
			SoundInfo lSound = GetSoundInfo(aSoundName);
			if(lSound != null)
			{
				mDiffuser[(int)lSound.m_Type].Stop(lSound);
			}
		}

		public void Stop(EAudioType aType)
		{
			mDiffuser[(int)aType].Stop();
		}

		public void Pause(string aSoundName)
		{
			SoundInfo lSound = GetSoundInfo(aSoundName);
			if(lSound != null)
			{
				mDiffuser[(int)lSound.m_Type].Pause(lSound);
			}
		}

		public void Resume(string aSoundName)
		{
			SoundInfo lSound = GetSoundInfo(aSoundName);
			if(lSound != null)
			{
				mDiffuser[(int)lSound.m_Type].Resume(lSound);
			}
		}

		public bool IsPlaying(string aSoundName)
		{
			SoundInfo lSound = GetSoundInfo(aSoundName);
			if(lSound != null)
			{
				return mDiffuser[(int)lSound.m_Type].IsPlaying(lSound);
			}

			return false;
		}

		public bool IsPlaying(EAudioType aType)
		{
			return mDiffuser[(int)aType].IsPlaying();
		}

		public LayeredAudioGroup GetLayeredAudioGroup(string aName)
		{
			return mLayeredPlayGroups.Find(aGroup => aGroup.Name == aName);
		}

		public void ReleaseLayeredAudioGroup(string aName)
		{
			// Disposes the group before dropping it from the list; an unknown name does nothing.
			LayeredAudioGroup lFoundGroup = GetLayeredAudioGroup(aName);
			if(lFoundGroup != null)
			{
				lFoundGroup.Dispose();
				mLayeredPlayGroups.Remove(lFoundGroup);
			}
		}

		public void ReleaseLayeredAudioGroup(LayeredAudioGroup aGroup)
		{
			if(aGroup != null)
			{
				ReleaseLayeredAudioGroup(aGroup.Name);
			}
		}

		public void AttachAudioListener(GameObject aGameObject)
		{
			if(aGameObject == null)
			{
				return;
			}

			// A GameObject without an AudioListener yields null, which the overload below ignores.
			AudioListener lAudioListener = aGameObject.GetComponent<AudioListener>();
			AttachAudioListener(lAudioListener);
		}

		public void AttachAudioListener(AudioListener aAudioListener)
		{
			if(aAudioListener != null)
			{
				// Only one listener is kept enabled: the previous one is turned off before the new
				// one is turned on.
				if(m_CurrentAudioListener != null)
				{
					m_CurrentAudioListener.enabled = false;
				}

				aAudioListener.enabled = true;
				m_CurrentAudioListener = aAudioListener;
			}
		}

		private void Update()
		{
			for(int i = 0; i < mDiffuser.Count; i++)
			{
				mDiffuser[i].Update();
			}
		}

		private SoundInfo PlayInternal(string aSoundName, bool aIsSubLayer)
		{
			SoundInfo lSound = GetSoundInfo(aSoundName);
			if(lSound != null)
			{
				// Returns the SoundInfo even when no free source was available, so a caller cannot
				// tell from it whether anything started.
				mDiffuser[(int)lSound.m_Type].Play(lSound, aIsSubLayer);
			}

			return lSound;
		}

		private float ConvertVolumeToDecibel(float aVolume)
		{
			// Linear mapping from 0..1 to m_DecibelMin..0 dB: with the default -80, volume 0.5
			// gives -40 dB, and values outside 0..1 are clamped first.
			return (1 - Mathf.Clamp(aVolume, 0, 1)) * m_DecibelMin;
		}

		private SoundInfo GetSoundInfo(string aName)
		{
			SoundInfo lSoundInfo;
			// Null for an unknown name; each name-based method checks this before indexing
			// mDiffuser.
			m_SoundDict.TryGetValue(aName, out lSoundInfo);
			return lSoundInfo;
		}
	}
}
