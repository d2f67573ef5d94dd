// Stand-in for UnityEngine's AudioClip and AudioSource: there is no speaker here, so a source
// that starts playing prints "sound: CLIP"; it plays for the clip's length unless it loops.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        float playedTime;

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null)
                return;
            isPlaying = true;
            playedTime = 0f;
            Console.WriteLine("sound: " + clip.name);
        }

        public void Stop() { isPlaying = false; }

        internal void Advance(float dt)
        {
            if (!isPlaying)
                return;
            playedTime += dt;
            if (!loop && playedTime >= clip.length)
                isPlaying = false;
        }
    }
}
