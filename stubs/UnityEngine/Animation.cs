// Stand-in for the engine's Animator and its controller asset: bool, float and trigger
// parameters; states with their StateMachineBehaviours and the clip's events; transitions taken
// when their parameter is set and their bool conditions hold. No pose is computed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// What a controller asset holds, given by the host.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal class State
        {
            public string name;
            public StateMachineBehaviour[] behaviours;
            public string[] clipEvents;
        }

        internal class Transition
        {
            public string to, parameter;
            public string[] conditions;
        }

        internal readonly List<State> states = new List<State>();
        internal readonly List<Transition> transitions = new List<Transition>();

        /// <summary>
        /// A state; its clip's events are method names sent to the Animator's object on the frame
        /// after the state is entered.
        /// </summary>
        public RuntimeAnimatorController AddState(string name, StateMachineBehaviour[] behaviours = null, params string[] clipEvents)
        {
            states.Add(new State { name = name, behaviours = behaviours ?? new StateMachineBehaviour[0], clipEvents = clipEvents });
            return this;
        }

        /// <summary>
        /// From any state into to, when parameter is triggered or set true while every bool named
        /// in conditions is true.
        /// </summary>
        public RuntimeAnimatorController AddTransition(string to, string parameter, params string[] conditions)
        {
            transitions.Add(new Transition { to = to, parameter = parameter, conditions = conditions });
            return this;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) => stateName == name;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        /// <summary>
        /// speed is never read here, whereas in Unity it scales the playback rate of the current
        /// state.
        /// </summary>
        public float speed = 1f;

        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly HashSet<string> raised = new HashSet<string>();
        RuntimeAnimatorController.State current;
        readonly List<(int frame, string method)> clipEvents = new List<(int, string)>();

        public bool GetBool(string name) => triggers.Contains(name) || bools.TryGetValue(name, out var v) && v;

        public void SetBool(string name, bool value)
        {
            if (value && !GetBool(name)) raised.Add(name);
            bools[name] = value;
        }

        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);

        /// <summary>
        /// The layer index is ignored and one state serves every layer, where Unity keeps a current
        /// state for each layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = current?.name };

        public void Play(string stateName)
        {
            var state = runtimeAnimatorController?.states.Find(s => s.name == stateName);
            if (state == null) Debug.LogError($"Animator.Play: state '{stateName}' could not be found.");
            else Enter(state);
        }

        void Enter(RuntimeAnimatorController.State state)
        {
            // The switch is instant: the old state's OnStateExit runs before the new state's
            // OnStateEnter. A Unity transition with a duration instead blends both states and
            // exits the old one only when the blend ends.
            var previous = current;
            current = state;
            if (previous != null)
                foreach (var b in previous.behaviours) b.OnStateExit(this, new AnimatorStateInfo { stateName = previous.name }, 0);
            foreach (var b in state.behaviours) b.OnStateEnter(this, new AnimatorStateInfo { stateName = state.name }, 0);
            foreach (var e in state.clipEvents) clipEvents.Add((Engine.frameCount, e));
        }

        /// <summary>
        /// The animator's update in the frame: last frame's clip events, at most one transition,
        /// then OnStateUpdate.
        /// </summary>
        internal void Tick()
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            var due = clipEvents.Where(e => e.frame < Engine.frameCount).ToList();
            clipEvents.RemoveAll(e => e.frame < Engine.frameCount);
            foreach (var e in due) gameObject.SendMessage(e.method);

            var controller = runtimeAnimatorController;
            if (controller != null)
            {
                var taken = controller.transitions.FirstOrDefault(t =>
                    (triggers.Contains(t.parameter) || raised.Contains(t.parameter) && GetBool(t.parameter)) && t.conditions.All(GetBool));
                raised.Clear();
                if (taken != null)
                {
                    triggers.Remove(taken.parameter);
                    var state = controller.states.Find(s => s.name == taken.to);
                    if (state != null) Enter(state);
                }
            }
            if (current != null)
                foreach (var b in current.behaviours) b.OnStateUpdate(this, new AnimatorStateInfo { stateName = current.name }, 0);
        }
    }

    [Serializable]
    public struct Keyframe
    {
        /// <summary>
        /// Keys hold no tangents, so Evaluate can only interpolate linearly. Unity's keys carry in
        /// and out tangents, and its curve between two keys is a cubic Hermite.
        /// </summary>
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>
    /// Evaluated linearly between its keys and held past the ends.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            return keys[keys.Length - 1].value;
        }
    }
}
