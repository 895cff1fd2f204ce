// Stand-in for Unity's Animator and RuntimeAnimatorController: a plain state machine of timed states and trigger transitions.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public bool defaultBool;
        public float defaultFloat;
        public int defaultInt;
        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float stateTime;
        internal float stateLength;

        public bool IsName(string name) { return stateName == name; }
        public int shortNameHash { get { return Animator.StringToHash(stateName); } }
        public float length { get { return stateLength; } }
        public float normalizedTime { get { return stateLength > 0f ? stateTime / stateLength : 1f; } }
    }

    // Built in C# by the start: states with a duration (unscaled seconds) and a following state, and trigger transitions.
    public class RuntimeAnimatorController : Object
    {
        internal class State { public string name; public float seconds; public string next; }
        internal class Transition { public string from; public string trigger; public string to; }

        internal readonly Dictionary<string, State> states = new Dictionary<string, State>();
        internal readonly List<Transition> transitions = new List<Transition>();
        public string defaultState { get; private set; }

        public RuntimeAnimatorController(string defaultState)
        {
            this.defaultState = defaultState;
            name = "Controller";
        }

        // After `seconds` of unscaled time in the state, go to `next` (none: stay).
        public RuntimeAnimatorController AddState(string name, float seconds = 0f, string next = null)
        {
            states[name] = new State { name = name, seconds = seconds, next = next };
            return this;
        }

        // When `trigger` is set in state `from` (null: any state), go to `to` and consume the trigger.
        public RuntimeAnimatorController AddTransition(string from, string trigger, string to)
        {
            transitions.Add(new Transition { from = from, trigger = trigger, to = to });
            return this;
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
                foreach (Transition t in transitions)
                    if (!list.Exists(p => p.name == t.trigger))
                        list.Add(new AnimatorControllerParameter { name = t.trigger, type = AnimatorControllerParameterType.Trigger });
                return list.ToArray();
            }
        }

        internal float Seconds(string state) { State s; return state != null && states.TryGetValue(state, out s) ? s.seconds : 0f; }
        internal string Next(string state) { State s; return state != null && states.TryGetValue(state, out s) ? s.next : null; }
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        private readonly List<string> triggers = new List<string>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private string state;
        private float stateTime;
        public float speed = 1f;
        public AnimatorUpdateMode updateMode;
        public AnimatorCullingMode cullingMode;
        public bool applyRootMotion;
        public bool keepAnimatorControllerStateOnDisable;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; Rebind(); }
        }

        public AnimatorControllerParameter[] parameters { get { return m_Controller != null ? m_Controller.parameters : new AnimatorControllerParameter[0]; } }
        public int parameterCount { get { return parameters.Length; } }
        public bool isInitialized { get { return m_Controller != null; } }

        /// <summary>
        /// On .NET Core, string.GetHashCode is randomized per process, so these hashes change
        /// between runs, unlike Unity's fixed hash of a name.
        /// </summary>
        public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

        // Back to the default state with every parameter cleared.
        public void Rebind()
        {
            triggers.Clear();
            bools.Clear();
            state = m_Controller != null ? m_Controller.defaultState : null;
            stateTime = 0f;
        }

        private void OnEnable()
        {
            if (!keepAnimatorControllerStateOnDisable || state == null)
                Rebind();
        }

        // A set trigger stays true until a transition consumes it.
        public bool GetBool(string name) { bool b; return triggers.Contains(name) || (bools.TryGetValue(name, out b) && b); }
        /// <summary>
        /// Any name is stored, even one the controller never declared, while Unity warns and
        /// ignores a parameter that does not exist.
        /// </summary>
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetTrigger(string name) { if (!triggers.Contains(name)) triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            // The layer is ignored and an unknown state name is taken as it is, while Unity warns
            // and keeps the current state.
            state = stateName;
            stateTime = normalizedTime * (m_Controller != null ? m_Controller.Seconds(stateName) : 0f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (state == null && m_Controller != null)
                state = m_Controller.defaultState;
            return new AnimatorStateInfo { stateName = state, stateTime = stateTime, stateLength = m_Controller != null ? m_Controller.Seconds(state) : 0f };
        }

        // Advances in unscaled time; the engine calls it each frame like any Update message.
        private void Update()
        {
            // Unscaled time is used whatever updateMode says, while Unity's Normal mode follows
            // scaled time.
            float deltaTime = Time.unscaledDeltaTime;
            if (m_Controller == null)
                return;
            if (state == null)
                state = m_Controller.defaultState;
            foreach (RuntimeAnimatorController.Transition t in m_Controller.transitions)
                if ((t.from == null || t.from == state) && triggers.Contains(t.trigger))
                {
                    triggers.Remove(t.trigger);
                    // The switch is instant and ends this frame's update, with no exit time or
                    // blend as Unity transitions have.
                    state = t.to;
                    stateTime = 0f;
                    return;
                }
            stateTime += deltaTime * speed;
            string next = m_Controller.Next(state);
            if (next != null && stateTime >= m_Controller.Seconds(state))
            {
                state = next;
                stateTime = 0f;
            }
        }
    }
}
