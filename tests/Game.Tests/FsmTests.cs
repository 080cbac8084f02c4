using System;
using System.Collections.Generic;
using FSMHelper;
using Xunit;

public class FsmTests
{
    static readonly List<string> log = new List<string>();

    class Machine : FSMStateMachine
    {
        public override void CollectTypesAndStructureType(ref FSMStateType structure, ref List<Type> states)
        {
            structure = FSMStateType.Type_OR;
            states.Add(typeof(First));
            states.Add(typeof(Second));
        }
    }

    class First : BaseFSMState
    {
        public static bool LeaveAtOnce;
        public override void OnEnter() { log.Add("enter First"); if (LeaveAtOnce) ChangeState(typeof(Second), null); }
        public override void OnExit() { log.Add("exit First"); }
        public override void Update() { log.Add("update First"); ChangeState(typeof(Second), null); }
    }

    class Second : BaseFSMState
    {
        public override void OnEnter() { log.Add("enter Second"); }
        public override void OnExit() { log.Add("exit Second"); }
        public override void Update() { log.Add("update Second"); }
    }

    [Fact]
    public void OrMachineStartsInTheFirstStateAndSwitchesOnRequest()
    {
        log.Clear();
        First.LeaveAtOnce = false;
        var fsm = new Machine();
        fsm.Start();
        Assert.True(fsm.IsSpecificState(typeof(First)));
        fsm.FixedUpdate();
        Assert.True(fsm.IsSpecificState(typeof(Second)));
        Assert.False(fsm.IsSpecificState(typeof(First)));
        fsm.FixedUpdate();
        fsm.DestroyState();
        Assert.False(fsm.IsSpecificState(typeof(Second)));
        Assert.Equal(new[] { "enter First", "update First", "exit First", "enter Second", "update Second", "exit Second" }, log);
    }

    [Fact]
    public void ASwitchDuringEnterLeavesTheNewStateActive()
    {
        log.Clear();
        First.LeaveAtOnce = true;
        var fsm = new Machine();
        fsm.Start();
        Assert.True(fsm.IsSpecificState(typeof(Second)));
        Assert.Equal(new[] { "enter First", "exit First", "enter Second" }, log);
        First.LeaveAtOnce = false;
    }
}
