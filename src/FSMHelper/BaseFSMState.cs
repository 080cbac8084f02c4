/*
 * Holds a tree of states: Build asks each state for its child types and structure, creates them by
 * reflection and recurses. Enter, Tick, Exit and Destroy walk down the tree, following every child
 * of a Type_AND state but only activeChild otherwise, and ChangeState swaps a state for a sibling
 * through its parent.
 */
using System;
using System.Collections.Generic;

namespace FSMHelper
{
    /// <summary>
    /// A state of the hierarchical FSM: its children (OR: one active at a time, the first on start; AND: all active)
    /// come from CollectTypesAndStructureType.
    /// </summary>
    public class BaseFSMState : FSMStateInterface
    {
        private BaseFSMState parent;
        private readonly List<BaseFSMState> children = new List<BaseFSMState>();
        /// <summary>
        /// Only Type_AND is tested; any other value, the default included, means one child at a
        /// time.
        /// </summary>
        private FSMStateType structureType;
        private BaseFSMState activeChild;

        public virtual void CollectTypesAndStructureType(ref FSMStateType a_eStructureType, ref List<Type> a_oFSMStateTypeList)
        {
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void Awake()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// 切换到同级的状态.
        /// </summary>
        public void ChangeState(Type stateType, object args)
        {
            if (parent != null)
            {
                parent.SwitchChild(stateType);
            }
        }

        internal void Build()
        {
            var types = new List<Type>();
            CollectTypesAndStructureType(ref structureType, ref types);
            foreach (var type in types)
            {
                // Needs a public parameterless constructor; a repeated type gives two children,
                // and SwitchChild only ever finds the first.
                var child = (BaseFSMState)Activator.CreateInstance(type);
                child.parent = this;
                children.Add(child);
                // The whole subtree is built and woken before any Enter.
                child.Build();
                child.Awake();
            }
        }

        internal void Enter()
        {
            OnEnter();
            if (structureType == FSMStateType.Type_AND)
            {
                foreach (var child in children)
                {
                    child.Enter();
                }
            }
            else if (children.Count > 0 && activeChild == null)
            {
                // Starts at the first child unless a switch made during OnEnter has already set
                // one.
                activeChild = children[0];
                activeChild.Enter();
            }
        }

        internal void Exit()
        {
            if (structureType == FSMStateType.Type_AND)
            {
                foreach (var child in children)
                {
                    child.Exit();
                }
            }
            else if (activeChild != null)
            {
                var child = activeChild;
                // Cleared first, so the next Enter starts again from the first child.
                activeChild = null;
                child.Exit();
            }
            // Exit runs bottom-up, the reverse of Enter.
            OnExit();
        }

        internal void Tick()
        {
            // The state's own Update runs first, so a child switch made in it is ticked in the
            // same call.
            Update();
            if (structureType == FSMStateType.Type_AND)
            {
                foreach (var child in children)
                {
                    child.Tick();
                }
            }
            else if (activeChild != null)
            {
                activeChild.Tick();
            }
        }

        internal void Destroy()
        {
            foreach (var child in children)
            {
                child.Destroy();
            }
            OnDestroy();
        }

        private void SwitchChild(Type stateType)
        {
            var next = children.Find(c => c.GetType() == stateType);
            // An unknown type throws before anything exits, leaving the current child in place.
            if (next == null)
            {
                throw new ArgumentException("FSM: " + GetType().Name + " has no state " + stateType.Name);
            }
            // Switching to the already active type exits and re-enters it.
            if (activeChild != null)
            {
                var previous = activeChild;
                activeChild = null;
                previous.Exit();
            }
            activeChild = next;
            next.Enter();
        }

        internal bool IsActive(Type stateType)
        {
            if (structureType == FSMStateType.Type_AND)
            {
                // Every child of a Type_AND state is active, so its own type or anything active
                // beneath it matches.
                return children.Exists(c => c.GetType() == stateType || c.IsActive(stateType));
            }
            return activeChild != null && (activeChild.GetType() == stateType || activeChild.IsActive(stateType));
        }

        internal string ActivePath()
        {
            // For example Root/Battle/Fight; the path stops at a Type_AND state, whose activeChild
            // is null.
            return activeChild == null ? GetType().Name : GetType().Name + "/" + activeChild.ActivePath();
        }
    }
}
