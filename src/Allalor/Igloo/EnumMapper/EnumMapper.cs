using System;
using System.Collections.Generic;
using UnityEngine;

namespace Allalor.Igloo.EnumMapper
{
    /// <summary>
    /// Asset mapping each enum value to a value, filled in the asset as a list of entries. The
    /// lookup is built on first use; when a key is listed twice the last entry wins, and a key
    /// with no entry throws KeyNotFoundException.
    /// </summary>
    public class EnumMapper<TEnum, TValue> : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            public TEnum m_Key;
            public TValue m_Value;
        }

        [SerializeField]
        private Entry[] m_Entries = new Entry[0];

        private Dictionary<TEnum, TValue> mLookup;

        public TValue this[TEnum aKey]
        {
            get
            {
                if (mLookup == null)
                {
                    mLookup = new Dictionary<TEnum, TValue>();
                    foreach (Entry entry in m_Entries)
                    {
                        mLookup[entry.m_Key] = entry.m_Value;
                    }
                }

                return mLookup[aKey];
            }
        }
    }
}
