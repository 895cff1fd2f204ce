// Stand-in for Unity's AudioSource: keeps what it was told; a clip that does not loop finishes after its length (or at once).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private float m_Volume = 1f;
        private bool playing;
        private float playedTime;

        public AudioClip clip;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float pitch = 1f;
        public float spatialBlend;
        public bool spatialize;
        public float dopplerLevel = 1f;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public float panStereo;
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool isPlaying { get { return playing; } }
        public float time { get { return playedTime; } set { playedTime = value; } }

        public void Play() { playing = true; playedTime = 0f; }
        public void Stop() { playing = false; playedTime = 0f; }
        public void Pause() { playing = false; }
        public void UnPause() { playing = clip != null; }
        /// <summary>
        /// Neither overload plays anything or changes isPlaying or time in this stub, unlike Unity,
        /// which plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        private void Update()
        {
            if (!playing || loop)
                return;
            playedTime += Time.unscaledDeltaTime;
            if (clip == null || playedTime >= clip.length)
                playing = false;
        }
    }
}
