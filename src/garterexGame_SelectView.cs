/*
 * Holds the character-select layout: the socket grids, each player's select sockets, and an editor
 * button that rebuilds grid navigation. Reassemble first links each socket's select button to its
 * neighbours on a 3-by-6 grid that wraps at every edge. Then, for each active button, any link
 * that points at an inactive button is replaced. The replacement is found by following links
 * onward in the same direction until an active button is reached.
 */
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
    
    /// <summary>
    /// Odin's Button attribute exposes this method as a button in the inspector, so it runs on
    /// demand in the editor.
    /// </summary>
    [Button]
    private void Reassemble()
    {
        // Sockets is read as rows of six, row by row, and needs at least 18 entries.
        int rows = 3;
        int columns = 6;
        
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < columns; j++)
            {
                int index = j + i * columns;
                
                Debug.Log(index);
                // Neighbours wrap at every edge. For example, row 1 column 0 (index 6) has its
                // left neighbour at column 5, index 11. Row 0 column 2 has its up neighbour in row
                // 2, index 14.
                int indexLeft   = (j == 0         ? columns - 1 : j - 1) + i * columns;
                int indexRight  = (j == columns-1 ? 0           : j + 1) + i * columns;
                int indexUp     = j + (i == 0          ? rows - 1 : i - 1) * columns;
                int indexDown   = j + (i == rows-1     ? 0        : i + 1) * columns;

                var selectButton = Sockets[index].GetComponent<garterexSelectButton>();
                selectButton.Left  = Sockets[indexLeft ].GetComponent<garterexSelectButton>();
                selectButton.Right = Sockets[indexRight].GetComponent<garterexSelectButton>();
                selectButton.Up    = Sockets[indexUp   ].GetComponent<garterexSelectButton>();
                selectButton.Down  = Sockets[indexDown ].GetComponent<garterexSelectButton>();
            }
        }

        // This pass runs only after every link exists, because PickEager follows the links of its
        // neighbours.
        foreach (var socket in Sockets)
        {
            var selectButton = socket.GetComponent<garterexSelectButton>();
            if (selectButton.gameObject.activeSelf)
            {
                selectButton.Up    = PickEager(selectButton.Up, Dir.Up);
                selectButton.Down  = PickEager(selectButton.Down, Dir.Down);
                selectButton.Left  = PickEager(selectButton.Left, Dir.Left);
                selectButton.Right = PickEager(selectButton.Right, Dir.Right);
            }
        }
    }

    /// <summary>
    /// An inactive button is skipped by following its own link in the same direction. For example,
    /// moving right from column 5 continues at column 0 of the same row, because the first pass
    /// wired links with wraparound.
    /// </summary>
    private garterexSelectButton PickEager(garterexSelectButton selectButton, Dir dir)
    {
        if (selectButton.gameObject.activeSelf)
            return selectButton;

        switch (dir)
        {
            case Dir.Up:
                return PickEager(selectButton.Up, dir);
            case Dir.Down:
                return PickEager(selectButton.Down, dir);
            case Dir.Left:
                return PickEager(selectButton.Left, dir);
            case Dir.Right:
                return PickEager(selectButton.Right, dir);
            default:
                throw new ArgumentOutOfRangeException("dir", dir, null);
        }
    }
}
