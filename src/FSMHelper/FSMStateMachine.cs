using System;
using UnityEngine;

namespace FSMHelper
{
    /// <summary>
    /// The root state: Start builds the states and enters the first, FixedUpdate updates the active ones.
    /// </summary>
    public class FSMStateMachine : BaseFSMState
    {
        private bool running;

        public void Start()
        {
            Build();
            // running is set before Enter, so IsSpecificState already answers during the first
            // OnEnter calls.
            running = true;
            Enter();
        }

        public void FixedUpdate()
        {
            if (running)
                Tick();
        }

        public void DestroyState()
        {
            // A second call, or a call before Start, does nothing. Exit runs before Destroy, so
            // every OnExit comes before any OnDestroy.
            if (!running)
                return;
            running = false;
            Exit();
            Destroy();
        }

        public void LogCurrentState()
        {
            Debug.Log("FSM: " + ActivePath());
        }

        public bool IsSpecificState(Type stateType)
        {
            return running && IsActive(stateType);
        }
    }
}
