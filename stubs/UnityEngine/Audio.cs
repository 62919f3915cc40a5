// Stand-in for the game engine's audio (UnityEngine): sources hold their values; the speaker is
// standard output, where a clip that starts prints one short line.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float maxDistance;
        public float minDistance;
        public float spatialBlend;
        public AudioRolloffMode rolloffMode;
        private bool m_playing;

        /// <summary>
        /// isPlaying stays true after a clip that doesn't loop has run its length, until Stop;
        /// Unity clears it when playback ends.
        /// </summary>
        public bool isPlaying
        {
            get { return m_playing; }
        }

        public void Play()
        {
            m_playing = true;
            Speaker(clip, loop ? " (looped)" : "");
        }

        public void Stop()
        {
            m_playing = false;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            Speaker(oneShot, "");
        }

        public static void PlayClipAtPoint(AudioClip oneShot, Vector3 position, float volumeScale = 1f)
        {
            Speaker(oneShot, " at " + position);
        }

        private static void Speaker(AudioClip played, string how)
        {
            Console.WriteLine("[sound] " + (played == null ? "(no clip)" : played.name) + how);
        }
    }
}
