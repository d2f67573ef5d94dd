// Stand-in for UnityEngine's Animation: clips by name with a length and events; no pose is
// applied, only the states' time moves. A playing state's time is not clamped, except for a
// clip of WrapMode.Once, which stops and rewinds at its end.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default, Once, Loop, ClampForever }

    public class AnimationEvent
    {
        public string functionName;
        public string stringParameter;
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    public class AnimationState
    {
        internal AnimationClip clip;
        internal bool playing;

        public string name { get; internal set; }
        public float speed = 1f;
        public float time;
        public float length { get { return clip.length; } }

        public float normalizedTime
        {
            get { return time / clip.length; }
            set { time = value * clip.length; }
        }
    }

    public class Animation : Behaviour
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        /// <summary>The default clip, played by Play().</summary>
        public AnimationClip clip;

        public void AddClip(AnimationClip newClip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { clip = newClip, name = newName });
            if (clip == null)
                clip = newClip;
        }

        /// <summary>The state of that name, or null.</summary>
        public AnimationState this[string stateName]
        {
            get { return states.Find(s => s.name == stateName); }
        }

        public bool isPlaying { get { return states.Exists(s => s.playing); } }

        public bool IsPlaying(string stateName)
        {
            AnimationState s = this[stateName];
            return s != null && s.playing;
        }

        /// <summary>Stops and rewinds the others; the state plays on from its time.</summary>
        public bool Play(string stateName)
        {
            AnimationState target = this[stateName];
            if (target == null)
                return false;
            foreach (AnimationState s in states)
                if (s != target && s.playing)
                {
                    s.playing = false;
                    s.time = 0f;
                }
            target.playing = true;
            return true;
        }

        public bool Play()
        {
            return clip != null && Play(states.Find(s => s.clip == clip).name);
        }

        /// <summary>
        /// Switches to the state at once with no blend, unlike Unity, where CrossFade fades the
        /// others out over 0.3 seconds by default.
        /// </summary>
        public void CrossFade(string stateName) { Play(stateName); }

        public void Stop()
        {
            foreach (AnimationState s in states)
            {
                s.playing = false;
                s.time = 0f;
            }
        }

        public void Stop(string stateName)
        {
            AnimationState s = this[stateName];
            if (s != null)
            {
                s.playing = false;
                s.time = 0f;
            }
        }

        public void Rewind(string stateName)
        {
            AnimationState s = this[stateName];
            if (s != null)
                s.time = 0f;
        }

        /// <summary>There is no pose to apply here.</summary>
        public void Sample() { }

        internal void Advance(float dt)
        {
            foreach (AnimationState s in states.ToArray())
            {
                if (!s.playing)
                    continue;
                float from = s.time;
                s.time += dt * s.speed;
                // Events are checked against time that never wraps, so a looping clip fires each
                // event only on its first pass, while Unity fires it on every loop.
                foreach (AnimationEvent e in s.clip.events)
                    if (e.time > from && e.time <= s.time || (from == 0f && e.time == 0f && s.time > 0f))
                        gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
                if (s.clip.wrapMode == WrapMode.Once && s.time >= s.clip.length)
                {
                    s.playing = false;
                    s.time = 0f;
                }
            }
        }
    }
}
