/*
 * Holds arcade-mode progress in one persistent object: the player's two pawn ids, the generated
 * rival list and how far through it the player is. Create spawns the object, and Awake records it
 * as the instance; DestroyInstance removes it. The stage comes from the rival index, and the run
 * counts as beaten once the index reaches the list's length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class garterexArcadeMode : MonoBehaviour
{
    #region static

    private static garterexArcadeMode mInstance;
    public static garterexArcadeMode Instance => mInstance;

    public static void Create()
    {
        DontDestroyOnLoad(new GameObject("ArcadeMode", typeof(garterexArcadeMode)));
    }

    public static void DestroyInstance()
    {
        if(mInstance)
        {
            Destroy(mInstance.gameObject);
            // Destroy takes effect later in the frame, so the static is cleared here to make
            // Instance read null straight away.
            mInstance = null;
        }
    }
    #endregion
    
    public bool Inited;
    public int PlayerFirstPawnId = -1;
    public int PlayerSecondPawnId = -1;
    public bool NeedNewSelect;
    public List<int> AllRival = new List<int>();
    public int CurrentRivalIndex; //当前打到那个对手了

    public int GetCurrentStage() => GetStage(CurrentRivalIndex);

    /// <summary>
    /// Indices 0–5 are stage 0, 6–9 are stage 1, and 10 and above are stage 2; index 7 gives 1.
    /// </summary>
    public int GetStage(int index)
    {
        int stage;
        if(index < 6)
            stage = 0;
        else if(index < 10)
            stage = 1;
        else
            stage = 2;
        return stage;
    }

    public bool IsAllRivalBeaten() => CurrentRivalIndex >= AllRival.Count;

    private void Awake()
    {
        mInstance = this;
    }

    private void Start()
    {
    }

    /// <summary>
    /// 生成所有的对手
    /// </summary>
    public void GenerateAllRival()
    {
        // Appends twelve ids without clearing the list, as two rounds of three pairs. Each round
        // draws from a freshly fetched free-pack index list, and the six-slot array is reused as
        // scratch for the second round.
        int[] tempArr = new int[6];
        List<int> tempLs = garterexPrefabManager.Instance.GetFreePackIndex();
        garterexPrefabManager.GetTwoIndexWithoutReturn(out tempArr[0], out tempArr[1], tempLs);
        AllRival.Add(tempArr[0]);
        AllRival.Add(tempArr[1]);
        garterexPrefabManager.GetTwoIndexWithoutReturn(out tempArr[2], out tempArr[3], tempLs);
        AllRival.Add(tempArr[2]);
        AllRival.Add(tempArr[3]);
        garterexPrefabManager.GetTwoIndexWithoutReturn(out tempArr[4], out tempArr[5], tempLs);
        AllRival.Add(tempArr[4]);
        AllRival.Add(tempArr[5]);

        tempLs = garterexPrefabManager.Instance.GetFreePackIndex();
        garterexPrefabManager.GetTwoIndexWithoutReturn(out tempArr[0], out tempArr[1], tempLs);
        AllRival.Add(tempArr[0]);
        AllRival.Add(tempArr[1]);
        garterexPrefabManager.GetTwoIndexWithoutReturn(out tempArr[2], out tempArr[3], tempLs);
        AllRival.Add(tempArr[2]);
        AllRival.Add(tempArr[3]);
        garterexPrefabManager.GetTwoIndexWithoutReturn(out tempArr[4], out tempArr[5], tempLs);
        AllRival.Add(tempArr[4]);
        AllRival.Add(tempArr[5]);
    }
    
}
