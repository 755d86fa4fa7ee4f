// Stand-in for the Unity engine's sound: clips have a name and a length, and a source "plays"
// for that length without making a sound. Written for this project.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float m_Length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        /// <summary>
        /// Takes a length in seconds, unlike Unity's AudioClip.Create, which takes a sample count,
        /// channels and frequency.
        /// </summary>
        public static AudioClip Create(string name, float seconds) { return new AudioClip(name, seconds); }

        public float length { get { return m_Length; } }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        [NonSerialized] float m_Time;
        [NonSerialized] bool m_Playing;

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            if (clip == null) return;
            if (m_Time >= clip.length) m_Time = 0f;
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
        }

        internal override void EngineEnable() { if (playOnAwake) Play(); }

        internal override void EngineDisable() { Stop(); }

        internal override void EngineTick(float dt)
        {
            if (!m_Playing || clip == null) return;
            // Only the playback clock advances and no sound is made, unlike Unity.
            m_Time += dt * Math.Abs(pitch);
            if (m_Time < clip.length) return;
            if (loop && clip.length > 0f) m_Time %= clip.length;
            else
            {
                m_Playing = false;
                m_Time = 0f;
            }
        }
    }
}
