// Stand-in for Unity's ParticleSystem: playing state only, no particles are simulated.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public bool loop;
        public float duration = 1f;
        private bool playing;
        private bool paused;

        /// <summary>
        /// Playing changes only through Play, Stop and Pause here, so a system that does not loop
        /// still counts as playing after its duration, unlike Unity, where it stops by itself.
        /// </summary>
        public bool isPlaying { get { return playing && !paused; } }
        public bool isEmitting { get { return playing && !paused; } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !playing; } }
        public int particleCount { get { return 0; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { ForEach(withChildren, ps => { ps.playing = true; ps.paused = false; }); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { ForEach(withChildren, ps => { ps.playing = false; ps.paused = false; }); }
        public void Pause(bool withChildren = true) { ForEach(withChildren, ps => ps.paused = true); }
        public void Clear(bool withChildren = true) { }
        public void Emit(int count) { }
        public void Simulate(float t, bool withChildren = true, bool restart = true) { }

        private void ForEach(bool withChildren, System.Action<ParticleSystem> action)
        {
            if (!withChildren)
            {
                action(this);
                return;
            }
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
                action(ps);
        }
    }
}
