// Stands in for Unity's UnityEngine.Video (VideoPlayer, VideoClip): the player keeps its clip and
// play state; preparing completes on the next frame. Nothing is shown.
using System;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object { }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [SerializeField] VideoClip m_Clip;

        [NonSerialized] bool mPrepared;
        [NonSerialized] bool mPreparing;
        [NonSerialized] bool mPlaying;

        public event EventHandler prepareCompleted;

        public VideoClip clip
        {
            get { return m_Clip; }
            set
            {
                if (m_Clip == value)
                    return;
                m_Clip = value;
                mPrepared = mPreparing = mPlaying = false;
            }
        }

        public bool isPrepared { get { return mPrepared; } }
        public bool isPlaying { get { return mPlaying; } }

        public void Prepare()
        {
            if (mPrepared || mPreparing)
                return;
            mPreparing = true;
            EngineLoop.RunNextFrame(() =>
            {
                if (!mPreparing || mDestroyed)
                    return;
                mPreparing = false;
                mPrepared = true;
                if (prepareCompleted != null)
                    prepareCompleted(this);
            });
        }

        /// <summary>Playing an unprepared clip prepares it first, as Unity does.</summary>
        public void Play()
        {
            mPlaying = true;
            if (!mPrepared)
                Prepare();
        }

        public void Pause() { mPlaying = false; }

        /// <summary>Stop also drops the prepared content.</summary>
        public void Stop()
        {
            mPlaying = false;
            mPrepared = mPreparing = false;
        }
    }
}
