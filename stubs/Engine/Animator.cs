// Stand-in for the Unity engine's Animator without a controller asset: parameters, layer weights,
// and a current state per layer that changes only by Play/CrossFade and plays as a 1 s clip.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_FullPath;
        internal float m_NormalizedTime;

        public float normalizedTime { get { return m_NormalizedTime; } }

        // A state answers to its full path ("Layer.State") and to its short name.
        public bool IsName(string name)
        {
            if (m_FullPath == null) return false;
            return name == m_FullPath || name == m_FullPath.Substring(m_FullPath.LastIndexOf('.') + 1);
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; bools.TryGetValue(name, out v); return v; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { int v; ints.TryGetValue(name, out v); return v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }
        // A trigger is a bool that a transition would consume; with no controller it stays set until reset.
        public void SetTrigger(string name) { bools[name] = true; }
        public void ResetTrigger(string name) { bools[name] = false; }

        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        // Without a normalizedTime the current state keeps its time and another state starts at 0.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (layer < 0) layer = 0;
            string path = stateName.Contains(".") ? stateName : "Base Layer." + stateName;
            AnimatorStateInfo current;
            bool same = states.TryGetValue(layer, out current) && current.m_FullPath == path;
            float time = float.IsNegativeInfinity(normalizedTime) ? (same ? current.m_NormalizedTime : 0f) : normalizedTime;
            states[layer] = new AnimatorStateInfo { m_FullPath = path, m_NormalizedTime = time };
        }

        // The fade is not blended: the new state is current at once.
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            states.TryGetValue(layerIndex, out info);
            return info;
        }

        internal override void EngineTick(float deltaTime)
        {
            foreach (int layer in new List<int>(states.Keys))
            {
                AnimatorStateInfo info = states[layer];
                info.m_NormalizedTime += deltaTime * speed;
                states[layer] = info;
            }
        }

        internal override Object CloneObject()
        {
            var copy = (Animator)base.CloneObject();
            copy.bools = new Dictionary<string, bool>(bools);
            copy.ints = new Dictionary<string, int>(ints);
            copy.floats = new Dictionary<string, float>(floats);
            copy.layerWeights = new Dictionary<int, float>(layerWeights);
            copy.states = new Dictionary<int, AnimatorStateInfo>(states);
            return copy;
        }
    }
}
