/*
 * Looks up team pawn icons held under socket transforms and swaps two of them, animating each into
 * its new socket.
 */
using DG.Tweening;
using UnityEngine;

public class garterexBattleIcon : MonoBehaviour
{
    public Transform[] IconSocketArr;

    public garterexPawnIcon GetIconByTeam(int team)
    {
        // Each socket must have a direct child named "Icon". After a Swap this returns whichever
        // icon now sits in that socket.
        return IconSocketArr[team].Find("Icon").GetComponent<garterexPawnIcon>();
    }

    public void Swap(int team)
    {
        Transform a = GetIconByTeam(0).transform;
        Transform b = GetIconByTeam(team).transform;

        Transform aP = GetIconByTeam(0).transform.parent;
        Transform bP = GetIconByTeam(team).transform.parent;

        // Parents are exchanged before tweening, so the zero targets below mean the new socket's
        // origin. With team 0 both icons are the same object and it stays in place.
        a.parent = bP;
        b.parent = aP;

        // Each icon eases to local origin, zero rotation and unit scale over 0.5 seconds of
        // General-scaled time.
        TimeScaleDOTween.DOLocalMove(TimeScaleTree.ScaleType.General, a, Vector3.zero, 0.5f, false);
        TimeScaleDOTween.DOLocalRotate(TimeScaleTree.ScaleType.General, a, Vector3.zero, 0.5f);
        TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, a, Vector3.one, 0.5f);

        TimeScaleDOTween.DOLocalMove(TimeScaleTree.ScaleType.General, b, Vector3.zero, 0.5f, false);
        TimeScaleDOTween.DOLocalRotate(TimeScaleTree.ScaleType.General, b, Vector3.zero, 0.5f);
        TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, b, Vector3.one, 0.5f);
    }
}
