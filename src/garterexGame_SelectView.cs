using System;
using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;

public class garterexGame_SelectView : MonoBehaviour
{
    public Transform[] Sockets;
    public Transform[] ArcadeSockets;
    public garterexSelectSockets P1Sockets;
    public garterexSelectSockets P2Sockets;
    
    public Transform Ground;

    public GameObject ArcadePickMark;
    
    //==============================

    public garterexSelectSockets GetSelectSockets(bool p1)
    {
        if (p1)
            return P1Sockets;
        return P2Sockets;
    }
    
    //==============================

    private enum Dir
    {
        Up,
        Down,
        Left,
        Right,
    }
    
    [Button]
    private void Reassemble()
    {
        int rows = 3;
        int columns = 6;
        
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < columns; j++)
            {
                int index = j + i * columns;
                
                Debug.Log(index);
                int indexLeft   = (j == 0         ? columns - 1 : j - 1) + i * columns;
                int indexRight  = (j == columns-1 ? 0           : j + 1) + i * columns;
                int indexUp     = j + (i == 0          ? rows - 1 : i - 1) * columns;
                int indexDown   = j + (i == rows-1     ? 0        : i + 1) * columns;

                var sso = Sockets[index].GetComponent<garterexSelectButton>();
                sso.Left  = Sockets[indexLeft ].GetComponent<garterexSelectButton>();
                sso.Right = Sockets[indexRight].GetComponent<garterexSelectButton>();
                sso.Up    = Sockets[indexUp   ].GetComponent<garterexSelectButton>();
                sso.Down  = Sockets[indexDown ].GetComponent<garterexSelectButton>();
            }
        }

        foreach (var socket in Sockets)
        {
            var sso = socket.GetComponent<garterexSelectButton>();
            if (sso.gameObject.activeSelf)
            {
                sso.Up    = PickEager(sso.Up, Dir.Up);
                sso.Down  = PickEager(sso.Down, Dir.Down);
                sso.Left  = PickEager(sso.Left, Dir.Left);
                sso.Right = PickEager(sso.Right, Dir.Right);
            }
        }
    }

    private garterexSelectButton PickEager(garterexSelectButton sso, Dir dir)
    {
        if (sso.gameObject.activeSelf)
            return sso;

        switch (dir)
        {
            case Dir.Up:
                return PickEager(sso.Up, dir);
            case Dir.Down:
                return PickEager(sso.Down, dir);
            case Dir.Left:
                return PickEager(sso.Left, dir);
            case Dir.Right:
                return PickEager(sso.Right, dir);
            default:
                throw new ArgumentOutOfRangeException("dir", dir, null);
        }
    }
}
