// Stand-in for the engine's audio: AudioClip assets and AudioSource, which records what it played and makes no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds the clip plays; the placeholder clips last one second.</summary>
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Host side: the names of the clips played by every source, oldest first.</summary>
        public static readonly List<string> Played = new List<string>();

        public AudioClip clip;
        public bool playOnAwake = true;

        /// <summary>Host side: how many clips this source played, and the last one's name.</summary>
        public int PlayCount;
        public string LastPlayed;

        private int endFrame = -1;

        /// <summary>True until the clip's length has passed, while the source is active and enabled.</summary>
        public bool isPlaying
        {
            get { return isActiveAndEnabled && EngineHost.FrameCount < endFrame; }
        }

        public void Play()
        {
            Record(clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            Record(clip);
        }

        public AudioSource()
        {
            ActivityWatch.Add(this, Activity);
        }

        /// <summary>Enabled with playOnAwake, the source plays its clip.</summary>
        private void Activity(bool live)
        {
            if (live && playOnAwake)
            {
                Play();
            }
        }

        /// <summary>A disabled or inactive source, or a missing clip, plays nothing.</summary>
        private void Record(AudioClip played)
        {
            if (played == null || !isActiveAndEnabled)
            {
                return;
            }
            ActivityWatch.MarkLive(this);
            Played.Add(played.name);
            PlayCount++;
            LastPlayed = played.name;
            int frames = (int)Math.Ceiling(played.length / EngineHost.FrameTime);
            endFrame = Math.Max(endFrame, EngineHost.FrameCount + frames);
        }
    }
}
