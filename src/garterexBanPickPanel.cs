/*
 * Slides an arrow toward one of two anchor transforms chosen by index.
 */
using UnityEngine;

public class garterexBanPickPanel : MonoBehaviour
{
    private Vector2 arrowTarget;
    public Transform Normal;
    public Transform BanPick;
    public Transform Arrow;

    /// <summary>
    /// An index other than 0 or 1 keeps the previous target.
    /// </summary>
    public void MoveArrowTo(int i)
    {
        switch (i)
        {
            case 0:
                arrowTarget = Normal.position;
                return; 
            case 1:
                arrowTarget = BanPick.position;
                return;
        }
    }

    void Update()
    {
        Arrow.position = Vector2.Lerp(Arrow.position, arrowTarget, TimeScaleTree.GeneralDeltaTime * 20);
    }
}
