/*
 * Audio bank asset holding a serialized list of SoundInfo entries that can be enumerated directly,
 * for example with foreach. Whenever the asset is validated in the editor, each entry's name is
 * reset to its clip's name, or "Empty" when no clip is set.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace ToolkitAudio
{
    [CreateAssetMenu(fileName = "AudioBank_", menuName = "Audio/Bank", order = 0)]
    public class SOAudioBank : ScriptableObject, IEnumerable<SoundInfo>
    {
        const string TAG = "SOAudioBank";

        [SerializeField]
        List<SoundInfo> m_Sounds;

        public IEnumerator<SoundInfo> GetEnumerator()
        {
            return m_Sounds.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Sounds.GetEnumerator();
        }

        /// <summary>
        /// Overwrites any name typed by hand; two entries using the same clip end up with the same
        /// name, and every entry without a clip is named "Empty".
        /// </summary>
        void OnValidate()
        {
            for (int i = 0; i < m_Sounds.Count; i++)
            {
                if (m_Sounds[i].m_Clip == null)
                    m_Sounds[i].name = "Empty";
                else
                    m_Sounds[i].name = m_Sounds[i].m_Clip.name;
            }
        }
    }
}
