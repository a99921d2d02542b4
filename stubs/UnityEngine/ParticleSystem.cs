// Stand-in for Unity's ParticleSystem: keeps its play state and a particle count; simulates and draws nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool m_Playing;
        private bool m_Paused;

        /// <summary>Starts stopped (a system starts only when Play is called).</summary>
        public bool isPlaying => m_Playing && !m_Paused;
        public int particleCount { get; private set; }

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) { ps.m_Playing = true; ps.m_Paused = false; }
        }

        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) { ps.m_Playing = false; ps.m_Paused = false; }
        }

        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) if (ps.m_Playing) ps.m_Paused = true;
        }

        public void Clear() => Clear(true);
        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.particleCount = 0;
        }

        /// <summary>Counts the emitted particles; they never die (nothing is simulated).</summary>
        public void Emit(int count)
        {
            if (count > 0) particleCount += count;
        }

        private System.Collections.Generic.IEnumerable<ParticleSystem> Systems(bool withChildren) =>
            withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
