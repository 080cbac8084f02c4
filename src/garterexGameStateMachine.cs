/*
 * Registers the five top-level game states with the FSMHelper base as a Type_OR structure, and
 * keeps the garterexGame that built it so states can reach it through Owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class garterexGameStateMachine : FSMHelper.FSMStateMachine
{
    garterexGame m_pOwner;

    public garterexGame Owner { get { return m_pOwner; } }

    public garterexGameStateMachine(garterexGame a_pOwner)
    {
        m_pOwner = a_pOwner;
    }

    public override void CollectTypesAndStructureType(
        ref FSMHelper.FSMStateType a_eStructureType,
        ref List<Type> a_oFSMStateTypeList)
    {
        // The structure type and the list are both filled through ref parameters supplied by the
        // FSMHelper base.
        a_eStructureType = FSMHelper.FSMStateType.Type_OR;
        a_oFSMStateTypeList.Add(typeof(garterexGameState_Splash));
        a_oFSMStateTypeList.Add(typeof(garterexGameState_Menu));
        a_oFSMStateTypeList.Add(typeof(garterexGameState_Lobby));
        a_oFSMStateTypeList.Add(typeof(garterexGameState_Select));
        a_oFSMStateTypeList.Add(typeof(garterexGameState_Battle));
    }
}
