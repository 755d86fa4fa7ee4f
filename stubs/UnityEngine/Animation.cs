// Stand-in for the Unity engine's legacy Animation component. Nothing moves; a clip plays for its
// length (advanced by the frames) and then stops unless it loops. Written for this project.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each clip becomes a named state whose time EngineTick advances by dt times its speed. Play
    /// stops the other states on the same layer, or all of them, and a queued state starts once
    /// none is playing.
    /// </summary>
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public sealed class AnimationClip : Object
    {
        float m_Length;

        public AnimationClip() { }

        /// <summary>
        /// Unity's AnimationClip has no such constructor and takes its length from its keyframes;
        /// here the length is simply given.
        /// </summary>
        public AnimationClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        public float length { get { return m_Length; } }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        float m_Time;
        float m_Speed = 1f;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
            weight = 0f;
            wrapMode = clip.wrapMode;
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public float length { get { return clip.length; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }

        public float normalizedTime
        {
            get { return length > 0f ? m_Time / length : 0f; }
            set { m_Time = value * length; }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        AnimationClip m_Clip;
        WrapMode m_WrapMode = WrapMode.Default;
        List<AnimationClip> m_Clips = new List<AnimationClip>();
        List<string> m_ClipNames = new List<string>();
        public bool playAutomatically = true;
        [NonSerialized] List<AnimationState> m_States;
        [NonSerialized] List<KeyValuePair<AnimationState, PlayMode>> m_Queue = new List<KeyValuePair<AnimationState, PlayMode>>();

        List<AnimationState> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new List<AnimationState>();
                    for (int i = 0; i < m_Clips.Count; i++)
                        if (m_Clips[i] != null) m_States.Add(NewState(m_ClipNames[i], m_Clips[i]));
                }
                return m_States;
            }
        }

        AnimationState NewState(string name, AnimationClip clip)
        {
            AnimationState s = new AnimationState(name, clip);
            if (s.wrapMode == WrapMode.Default) s.wrapMode = m_WrapMode;
            return s;
        }

        public AnimationClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                if (value != null && this[value.name] == null) AddClip(value, value.name);
            }
        }

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set
            {
                m_WrapMode = value;
                foreach (AnimationState s in States) s.wrapMode = value;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            RemoveState(newName);
            m_Clips.Add(clip);
            m_ClipNames.Add(newName);
            States.Add(NewState(newName, clip));
        }

        void RemoveState(string name)
        {
            int i = m_ClipNames.IndexOf(name);
            if (i < 0) return;
            m_Clips.RemoveAt(i);
            m_ClipNames.RemoveAt(i);
            States.RemoveAll(s => s.name == name);
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in States) if (s.name == name) return s;
                return null;
            }
        }

        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States) if (s.enabled) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }

        public bool Play(PlayMode mode) { return m_Clip != null && Play(m_Clip.name, mode); }

        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            m_Queue.Clear();
            Start(s, mode);
            return true;
        }

        void Start(AnimationState state, PlayMode mode)
        {
            foreach (AnimationState s in States)
            {
                if (s == state || !s.enabled) continue;
                if (mode == PlayMode.StopAll || s.layer == state.layer) { s.enabled = false; s.time = 0f; }
            }
            state.enabled = true;
            state.weight = 1f;
        }

        public void CrossFade(string animation) { Play(animation, PlayMode.StopSameLayer); }

        /// <summary>
        /// fadeLength is ignored: the state jumps straight to full weight, whereas Unity blends the
        /// weights over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation, PlayMode.StopSameLayer); }

        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

        public AnimationState CrossFadeQueued(string animation) { return Queue(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }

        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return Queue(animation, queue, PlayMode.StopSameLayer); }

        public AnimationState PlayQueued(string animation) { return Queue(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }

        /// <summary>
        /// Returns the existing state and ignores any fade length, whereas Unity queues and returns
        /// a separate clone of the state.
        /// </summary>
        AnimationState Queue(string animation, QueueMode queue, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null) return null;
            if (queue == QueueMode.PlayNow || !isPlaying) Start(s, mode);
            else m_Queue.Add(new KeyValuePair<AnimationState, PlayMode>(s, mode));
            return s;
        }

        internal override void EngineEnable()
        {
            if (playAutomatically && m_Clip != null && !isPlaying) Play();
        }

        internal override void EngineTick(float dt)
        {
            foreach (AnimationState s in States.ToArray())
            {
                if (!s.enabled) continue;
                float len = s.length;
                s.time += dt * s.speed;
                WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : (m_WrapMode != WrapMode.Default ? m_WrapMode : WrapMode.Once);
                // PingPong wraps time the same way as Loop here, so it never plays backward as it
                // does in Unity.
                if (w == WrapMode.Loop || w == WrapMode.PingPong)
                {
                    if (len > 0f)
                    {
                        s.time %= len;
                        if (s.time < 0f) s.time += len;
                    }
                }
                else if (w == WrapMode.ClampForever)
                {
                    s.time = Mathf.Clamp(s.time, 0f, len);
                }
                else if ((s.speed >= 0f && s.time >= len) || (s.speed < 0f && s.time <= 0f))
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
            if (m_Queue.Count > 0 && !isPlaying)
            {
                KeyValuePair<AnimationState, PlayMode> next = m_Queue[0];
                m_Queue.RemoveAt(0);
                Start(next.Key, next.Value);
            }
        }
    }
}
