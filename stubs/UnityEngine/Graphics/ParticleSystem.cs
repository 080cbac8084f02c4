// Stand-in for UnityEngine.ParticleSystem: it keeps its settings and a play/stop life on game time; its particles move out along its forward as they age.
using System;

namespace UnityEngine {

public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }

// A system's life, counted in game time (Time.time times simulationSpeed) since its last Play: it emits until
// Stop, or until duration when it does not loop; its particles last startLifetime after emission ends.
// Clear removes the particles already out. Settings keep Unity's defaults for a new system.
public class ParticleSystem : Component {
    float duration = 5f; bool loop = true; bool playOnAwake = true;
    MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, rateOverTime = 10f, rateOverDistance = 0f;
    MinMaxGradient startColor = Color.white;
    float simulationSpeed = 1f;
    ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;

    bool started;             // Play has run at least once since the last full stop
    float age, lastTime;      // simulated seconds since Play; game time of the last catch-up
    float stopAge = float.PositiveInfinity, clearAge = float.NegativeInfinity;

    void CatchUp() {
        float now = Time.time;
        if (now > lastTime) { age += (now - lastTime) * simulationSpeed; lastTime = now; }
    }
    float EmissionEnd => Math.Min(stopAge, loop ? float.PositiveInfinity : duration);
    bool AliveSelf() {
        if (!started) return false;
        CatchUp();
        float end = EmissionEnd;
        return age < end + startLifetime.constant && end > clearAge;
    }
    ParticleSystem[] Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

    // Unity starts a system that plays on awake whenever its object becomes active.
    void OnEnable() { if (playOnAwake) PlaySelf(); }

    void PlaySelf() {
        CatchUp();
        if (started && age < EmissionEnd) return; // already emitting
        started = true; age = 0f; lastTime = Time.time;
        stopAge = float.PositiveInfinity; clearAge = float.NegativeInfinity;
    }
    void StopSelf() { if (!started) return; CatchUp(); stopAge = Math.Min(stopAge, age); }
    void ClearSelf() { if (started) { CatchUp(); clearAge = age; } }

    public void Play(bool withChildren = true) { foreach (var ps in Family(withChildren)) ps.PlaySelf(); }
    public void Stop(bool withChildren = true) { foreach (var ps in Family(withChildren)) ps.StopSelf(); }
    public void Clear(bool withChildren = true) { foreach (var ps in Family(withChildren)) ps.ClearSelf(); }
    public bool IsAlive(bool withChildren = true) {
        foreach (var ps in Family(withChildren)) if (ps.AliveSelf()) return true;
        return false;
    }
    public bool isPlaying => AliveSelf();
    public bool isStopped => !AliveSelf();

    // Particles leave the emitter at rateOverTime a second (the first at Play, so a system with no rate gives one) until
    // the emission ends (Stop, or duration when not looping), and each moves out along the system's forward at startSpeed,
    // in its simulation space, for startLifetime, with the start size and colour; Clear removes those already out.
    public int GetParticles(Particle[] buffer) {
        if (!AliveSelf()) return 0;
        float rate = rateOverTime.constant, life = startLifetime.constant;
        bool world = simulationSpace == ParticleSystemSimulationSpace.World;
        var origin = world ? transform.position : Vector3.zero;
        var forward = world ? transform.forward : Vector3.forward;
        int count = 0;
        for (int k = rate > 0f ? (int)(Math.Max(0f, Math.Max(age - life, clearAge)) * rate) : 0; count < buffer.Length; k++) {
            float born = k == 0 ? 0f : rate > 0f ? k / rate : float.PositiveInfinity;
            if (born > age || born >= EmissionEnd) break;
            float old = age - born;
            if (old >= life || born <= clearAge) continue;
            buffer[count++] = new Particle { position = origin + forward * (startSpeed.constant * old), startSize = startSize.constant, startColor = startColor.color };
        }
        return count;
    }

    public MainModule main => new MainModule(this);
    public EmissionModule emission => new EmissionModule(this);

    // Module structs write straight through to their system, as in Unity.
    public struct MainModule {
        readonly ParticleSystem ps;
        internal MainModule(ParticleSystem ps) { this.ps = ps; }
        public float duration { get => ps.duration; set => ps.duration = value; }
        public bool loop { get => ps.loop; set => ps.loop = value; }
        public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
        public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
        public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value; }
        public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
        public float simulationSpeed { get => ps.simulationSpeed; set { ps.CatchUp(); ps.simulationSpeed = value; } }
        public ParticleSystemSimulationSpace simulationSpace { get => ps.simulationSpace; set => ps.simulationSpace = value; }
    }
    public struct EmissionModule {
        readonly ParticleSystem ps;
        internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
        public MinMaxCurve rateOverDistance { get => ps.rateOverDistance; set => ps.rateOverDistance = value; }
        public float rateOverTimeMultiplier { get => ps.rateOverTime.constant; set => ps.rateOverTime.constant = value; }
    }

    public struct MinMaxCurve {
        public float constant;
        public MinMaxCurve(float constant) { this.constant = constant; }
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }
    public struct MinMaxGradient {
        public Color color;
        public MinMaxGradient(Color color) { this.color = color; }
        public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
    }

    public struct Particle {
        public Vector3 position;
        public float startSize;
        public Color32 startColor;
        public float GetCurrentSize(ParticleSystem system) => startSize;
        public Color32 GetCurrentColor(ParticleSystem system) => startColor;
    }
}

}
