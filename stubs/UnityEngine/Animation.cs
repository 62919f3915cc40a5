// Stand-in for the game engine's animation (UnityEngine, UnityEngine.Experimental.Director): an
// Animator records the state it was sent to; when the clip of a trigger or state plays, each of its
// events calls that function on the object's scripts at its time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Experimental.Director;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// The clip of each trigger or state, by name.
        /// </summary>
        public AnimationClip[] clips = new AnimationClip[0];

        /// <summary>
        /// The last trigger or state it was sent to.
        /// </summary>
        public string state;

        public void SetTrigger(string name)
        {
            Play(name);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            state = stateName;
            PlayClip(clips.FirstOrDefault(c => c != null && c.name == stateName));
        }

        public void Play(AnimationClipPlayable playable)
        {
            state = playable.m_clip == null ? null : playable.m_clip.name;
            PlayClip(playable.m_clip);
        }

        private void PlayClip(AnimationClip clip)
        {
            if (clip == null)
            {
                return;
            }
            EngineLoop.Schedule(this, clip.events.Select(e => new KeyValuePair<float, Action>(
                e.time, () => gameObject.SendMessage(e.functionName))).ToArray());
        }
    }
}

namespace UnityEngine.Experimental.Director
{
    /// <summary>
    /// A clip made playable; it has the clip's duration.
    /// </summary>
    public struct AnimationClipPlayable
    {
        internal AnimationClip m_clip;

        public static AnimationClipPlayable Create(AnimationClip clip)
        {
            return new AnimationClipPlayable { m_clip = clip };
        }

        public double duration
        {
            get { return m_clip == null ? 0 : m_clip.length; }
        }

        public void Destroy()
        {
        }
    }
}
