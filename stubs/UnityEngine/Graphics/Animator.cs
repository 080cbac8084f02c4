// Stand-in for UnityEngine.Animator: it keeps the parameters and speed the code sets; no animation state machine runs.
using System.Collections.Generic;

namespace UnityEngine {

public class Animator : Behaviour {
    Dictionary<int, float> floats = new Dictionary<int, float>();
    Dictionary<int, bool> bools = new Dictionary<int, bool>();

    public float speed { get; set; } = 1f;

    // A fixed number for each parameter name (FNV-1a of its characters), the same on every run.
    public static int StringToHash(string name) {
        unchecked {
            uint h = 2166136261;
            foreach (char c in name) { h ^= c; h *= 16777619; }
            return (int)h;
        }
    }

    public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
    public void SetFloat(int id, float value) => floats[id] = value;
    public float GetFloat(string name) => GetFloat(StringToHash(name));
    public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;
    public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
    public void SetBool(int id, bool value) => bools[id] = value;
    public bool GetBool(string name) => GetBool(StringToHash(name));
    public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;
    // A trigger is a bool that stays set (GetBool reads it): with no state machine no transition uses it up.
    public void SetTrigger(string name) => bools[StringToHash(name)] = true;
    public void SetTrigger(int id) => bools[id] = true;

    public void Update(float deltaTime) {} // nothing to step
}

}
