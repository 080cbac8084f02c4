/*
 * Fires ArrowLightning props from the owner's team assist socket at the rival pawn's body every 45
 * steps. OnForwardOnce never ends it, so only the life-frame countdown does.
 */
using EvroVel.Tool;
using UnityEngine;

[ConflictSolutionAttribute(garterexBuff.ConflictSolution.ReplaceExist)]
public class garterexBuff_BoyHelp : garterexBuff
{
    private const float _arrowFastness = 21f;

    private const int _flashPerFrame = 45;
    private int _timeLeft;

    private garterexPawn _parentPawn;

    protected override void OnAwakeBuff()
    {
        _parentPawn = (garterexPawn) Owner;
        // Starting at 0 makes the first step fire at once, then every 45th step after that.
        _timeLeft = 0;
    }

    protected override void OnGetCustomData(ISnapshotCustomData data)
    {
    }

    protected override bool OnForwardOnce()
    {
        _timeLeft--;
        if (_timeLeft <= 0)
        {
            _timeLeft = _flashPerFrame;
            CreateArrow();
        }

        return false;
    }

    protected override void OnDestroyBuff()
    {
    }

    private void CreateArrow()
    {
        garterexPawn rival = _parentPawn.RivalPawn;
        Vector2 socketSP = garterexGame.Instance.BattleView.GetTeamPack(Owner.Team).AssistSocket.position;
        // Aims at the centre of the rival's body bounds. A socket at (0,0) and a target at (3,4)
        // give direction (0.6,0.8) and velocity (12.6,16.8).
        Vector2 aimDelta = (Vector2) rival.Presentation.BodyRenderer.bounds.center - socketSP;
        Vector3 direction = aimDelta.normalized;
        Quaternion right = Utility.GetQuaternionFromUp(direction);
        var arrowVelocity = (Vector2) direction * _arrowFastness;
        garterexProp_Arrow.CreateDataStruct data = new garterexProp_Arrow.CreateDataStruct
        {
            _Ratio01 = 0f,
            _Velocity = arrowVelocity
        };
        _parentPawn.CreateProp(
            PropType.ArrowLightning, socketSP, right.eulerAngles.z, data);
    }
}
