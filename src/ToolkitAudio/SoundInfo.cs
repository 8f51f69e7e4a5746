/*
 * Inspector-editable settings for one sound: its clip, which diffuser plays it via m_Type, an
 * optional mixer bus override, volume, random pitch range and looping.
 */
using System;
using GarraRel;
using UnityEngine;
using UnityEngine.Audio;

namespace ToolkitAudio
{
	[Serializable]
	public class SoundInfo
	{
		[HideInInspector]
		public string name;

		[Header("Clip")]
		public AudioClip m_Clip;
	
		[Header("Mixer")]
		public EAudioType m_Type;
		public AudioMixerGroup m_CustomAudioBus;
		public bool m_IsMultiLayered = false;

		[Header("Config")]
		public float m_Volume;
		public float m_PitchVariation = 0.0f;
		public bool m_IsLooping = false;
	}
}
