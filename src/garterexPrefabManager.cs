/*
 * Holds prefabs and per-character pawn packs assigned in the inspector, and exposes them through
 * the static Instance that Awake sets. Awake also indexes the prop prefabs by name into a
 * dictionary, while GetPropIndex scans the array and returns -1 when no name matches. The
 * type-selector helpers create one offline pawn per pack and wrap each in a live texture item.
 * They keep those pawns in a list so DestroyTypeSelectorLiveTextures can remove them later. The
 * free-pack helpers filter pack indices by platform state and draw two distinct ones at random.
 */
using System.Collections.Generic;
using System.Linq;
using EvroVel.Tool;
using UnityEngine;

public class garterexPrefabManager : MonoBehaviour
{
    #region SelectPannel


    public GameObject LeftSelectorPrefab;
    public GameObject RightSelectorPrefab;
    public GameObject SkillPanelVertiPrefab;

    #endregion

    #region pawns

    /// <summary>
    /// Compared with garterexMultiPlatformManager.GetPawnStateByIndex; only YiNeiBao counts as free
    /// in GetFreePackIndex.
    /// </summary>
    public enum PawnPackState
    {
        YiNeiBao = 0,
        KaMingSu = 1,
        YinDiAiLouXi = 2,
        LaoKe = 3,
    }

    [System.Serializable]
    public class PawnPack
    {
        public garterexPawn Pawn;
        public garterexPawnConfig Config;
    }

    /// <summary>
    /// The array position doubles as the pawn type id: GetTypeSelectorLiveTextures passes i to
    /// garterexPawn.CreateByTypeId, and GetWeaponPrefab and GetPawnName index this array with the
    /// same number.
    /// </summary>
    public PawnPack[] PlayerPawnPackArr;

    #endregion

    #region props

    public GameObject[] PropPrefabArr;
    public TextAsset AiLib;
    /// <summary>
    /// Filled in Awake, where Dictionary.Add throws if two prefabs in PropPrefabArr share a name.
    /// </summary>
    private Dictionary<string, GameObject> _propPrefabByName;

    #endregion

    #region Other

    public GameObject WanGodPrefab;
    public GameObject PawnIconPrefab;
    public GameObject PawnIconPrefab1;
    public GameObject PawnIconPrefab2;
    public GameObject BattlePawnSpawnEffect;

    #endregion

    public GameObject GetPropPrefab(int index)
    {
        // An index outside PropPrefabArr throws IndexOutOfRangeException.
        return PropPrefabArr[index];
    }

    private static garterexPrefabManager instance;
    /// <summary>
    /// Null until Awake runs; if several managers awake, it refers to the last one.
    /// </summary>
    public static garterexPrefabManager Instance { get { return instance; } }

    public int GetPropIndex(string name)
    {
        // Returns the first prefab whose name matches exactly, or -1 when none does.
        for (int i = 0; i < PropPrefabArr.Length; i ++)
        {
            if (PropPrefabArr[i].name == name)
            {
                return i;
            }
        }
        return -1;
    }

    void Awake()
    {
        instance = this;
        _propPrefabByName = new Dictionary<string, GameObject>();
        foreach (var prefab in PropPrefabArr)
        {
            _propPrefabByName.Add(prefab.name, prefab);
        }
    }

    private List<garterexPawn> _pawns = new List<garterexPawn>();

    public garterexLiveTextureSystem.Item[] GetTypeSelectorLiveTextures()
    {
        // Only drops references from an earlier call, so DestroyTypeSelectorLiveTextures must run
        // first if those pawns should be destroyed.
        _pawns.Clear();
        garterexLiveTextureSystem.Item[] items = new garterexLiveTextureSystem.Item[PlayerPawnPackArr.Length]; 
        for (int i = 0; i < items.Length; i++)
        {
            var pawn = garterexPawn.CreateByTypeId(i);
            // The pawn is placed at y = -999, far from the play area, so it can render into its
            // live texture without showing in the scene.
            pawn.InitOffline(true, Vector3.up * -999, true, false, false);
            _pawns.Add(pawn);
            // The lambdas capture this iteration's pawn, so each item keeps reading that pawn's
            // current center, head direction and UI renderers.
            var item = garterexLiveTextureSystem.Instance.CreateItem(pawn.Presentation.Head.name, () => pawn.GetCenter(), () => pawn.Presentation.Head.forward, true, () => pawn.GetUiRenderers(), 0.5f);
            items[i] = item;
        }
        return items;
    }

    public void DestroyTypeSelectorLiveTextures()
    {
        foreach (var t in _pawns)
        {
            // Destroyed pawns stay in _pawns until the next GetTypeSelectorLiveTextures clears the
            // list.
            t.Destroy();
        }
    }

    public Sprite GetTypeSelectorName(int index)
    {
        string pawnName = GetPawnName(index);
        // For a pawn named FtgPawn_X(Clone), GetPawnName returns X and the sprite key becomes
        // LT_Name_X.
        string n = "Name_" + pawnName;
        return garterexLocalizationCenter.Instance.GetSprite("LT_" + n);
    }

    public void GetTypeSelectorSkillInfos(int index, out Sprite info0, out Sprite info1)
    {
        string pawnName = GetPawnName(index);
        // For pawn X the keys are LT_Skill_X0 and LT_Skill_X1.
        string n0 = "Skill_" + pawnName + "0";
        string n1 = "Skill_" + pawnName + "1";
        info0 = garterexLocalizationCenter.Instance.GetSprite("LT_" + n0);
        info1 = garterexLocalizationCenter.Instance.GetSprite("LT_" + n1);
    }

    public GameObject GetWeaponPrefab(int pawnId)
    {
        return PlayerPawnPackArr[pawnId].Config.WeaponPrefab;
    }

    public string GetPawnName(int index)
    {
        // Strips the prefix and any clone suffix, e.g. FtgPawn_X(Clone) becomes X.
        return PlayerPawnPackArr[index].Pawn.name.Replace("FtgPawn_", "").Replace("(Clone)", "");
    }

    public List<int> GetFreePackIndex()
    {
        var res = new List<int>();
        for (int i = 0; i < PlayerPawnPackArr.Length; i++)
        {
            if (garterexMultiPlatformManager.GetPawnStateByIndex(i) == PawnPackState.YiNeiBao)
            {
                res.Add(i);
            }
        }
        return res;
    }

    /// <summary>
    /// Picks two distinct entries without replacement by removing each pick, and so shortens range
    /// by two. With one entry, the second Random.Range(0, 0) returns 0 and range[0] throws.
    /// </summary>
    public static void GetTwoIndexWithoutReturn(out int a, out int b, List<int> range)
    {
        var index = UnityEngine.Random.Range(0, range.Count);
        a = range[index];
        range.RemoveAt(index);
        index = UnityEngine.Random.Range(0, range.Count);
        b = range[index];
        range.RemoveAt(index);
    }

    public void GetTwoIndexFromFreePack(out int a, out int b)
    {      
        // A fresh list each call, so the removals inside GetTwoIndexWithoutReturn touch nothing
        // shared.
        var range = GetFreePackIndex();
        GetTwoIndexWithoutReturn(out a, out b, range);
    }
}
