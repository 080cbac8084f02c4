/*
 * Shows the splash view the first time this state is entered and switches to the menu state when
 * the view reports it has finished; once the splash has run, the view is hidden and the menu state
 * is entered at once.
 */
using System;
using System.Collections.Generic;
using FSMHelper;
using UnityEngine;

public class garterexGameState_Splash : BaseFSMState
{
    private garterexGame_SplashView _view;

    // FSMState
    public override void OnEnter()
    {
        _view = garterexGame.Instance.SplashView;

        _view.gameObject.SetActive(true);

        if (garterexBoot.SplashComplete)
        {
            // 已經顯示過則直接跳過
            _view.Hide();

            ChangeState(typeof(garterexGameState_Menu), null);
        }
        else
        {
            _view.Show(GoToMenu);

            // The flag is set as soon as the animation starts, so entering this state again skips
            // straight to the menu.
            garterexBoot.SplashComplete = true;
        }
    }

    public override void Update()
    {}

    public override void OnExit()
    {}

    public override void CollectTypesAndStructureType(ref FSMStateType a_eStructureType, ref List<Type> a_oFSMStateTypeList)
    {}

    private void GoToMenu()
    {
        ChangeState(typeof(garterexGameState_Menu), null);
    }
}
