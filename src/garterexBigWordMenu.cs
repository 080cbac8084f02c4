/*
 * Shows a vertical carousel of five pooled word objects centred on a selected prefab index. On
 * Steam the words come from the full prefab list, and on other platforms from the offline-only
 * list. PointerOnAndOff returns the current five words to the pool and picks the prefabs from two
 * above to two below the index, wrapping around the list. It then animates them into five sockets,
 * sliding up, sliding down or appearing in place depending on the sign of the direction. The
 * nested Pool keeps inactive instances per prefab name, and DestroyAll releases the visible words
 * and then destroys everything pooled.
 */
using System.Collections.Generic;
using UnityEngine;

public class garterexBigWordMenu : MonoBehaviour
{
    public GameObject[] BigWordItemPrefabsAll;
    public GameObject[] BigWordItemPrefabsOnlyOffline;
    GameObject[] bigWordItemPrefabs;
    public GameObject[] BigWordItemPrefabs
    {
        get { return bigWordItemPrefabs; }
    }

    public Transform TopTopSocket;
    public Transform TopSocket;
    public Transform CenterSocket;
    public Transform BottomSocket;
    public Transform BottomBottomSocket;

    class Pool
    {
        /// <summary>
        /// Keyed by prefab name. Get renames each new instance to its prefab name, so Release can
        /// find the right list through the instance's name.
        /// </summary>
        readonly Dictionary<string, List<garterexBigWord>> prefabNameToPool;

        public Pool()
        {
            prefabNameToPool = new Dictionary<string, List<garterexBigWord>>();
        }

        public garterexBigWord Get(GameObject prefab)
        {
            List<garterexBigWord> pool;
            if (!prefabNameToPool.TryGetValue(prefab.name, out pool))
            {
                pool = new List<garterexBigWord>();
                prefabNameToPool.Add(prefab.name, pool);
            }
            if (pool.Count > 0)
            {
                // Takes the oldest released instance first and reactivates it before handing it
                // out.
                var first = pool[0];
                pool.RemoveAt(0);
                first.gameObject.SetActive(true);
                return first;
            }
            var p = Instantiate(prefab).GetComponent<garterexBigWord>();
            // Unity's Instantiate appends "(Clone)" to the name, so resetting it makes the name
            // match the pool key that Release looks up.
            p.gameObject.name = prefab.name;
            return p;
        }

        public void Release(garterexBigWord bigWord)
        {
            bigWord.gameObject.SetActive(false);
            // The indexer throws if no list exists under this name, so only instances created by
            // Get, whose names equal a key, may be released.
            prefabNameToPool[bigWord.name].Add(bigWord);
        }

        public void Clear()
        {
            foreach (var i in prefabNameToPool)
            {
                foreach (var j in i.Value)
                {
                    Destroy(j.gameObject);
                }
            }
            prefabNameToPool.Clear();
        }
    }

    Pool pool = new Pool();
    /// <summary>
    /// Slots run top-top, top, center, bottom, bottom-bottom, and prefabIndex holds the prefab
    /// chosen for each slot.
    /// </summary>
    readonly garterexBigWord[] words = new garterexBigWord[5];
    readonly int[] prefabIndex = new int[5];

    readonly Vector2 centerScale = Vector2.one * 6f;
    readonly Vector2 outScale = Vector2.one * 3.33f;

    void Awake()
    {
        var isSteam = garterexMultiPlatformManager.CurrentPlatform == garterexMultiPlatformManager.Platform.Steam;
        bigWordItemPrefabs = isSteam ? BigWordItemPrefabsAll : BigWordItemPrefabsOnlyOffline;
        pool = new Pool();
        // Creates one instance per prefab and parks it inactive, so the first PointerOnAndOff
        // reuses pooled objects instead of instantiating.
        foreach (var i in bigWordItemPrefabs)
        {
            var p = pool.Get(i);
            pool.Release(p);
        }
    }

    public void PointerOnAndOff(int index, int onMin1Off0Max1)
    {
        // Returns all five current words before picking new ones. Unity's bool test on an object
        // also treats destroyed objects as absent.
        for (int i = 0; i < words.Length; i++)
        {
            if (words[i])
            {
                pool.Release(words[i]);
                words[i] = null;
            }
        }

        int middle = index;

        // Wrapping uses a single add or subtract of the length. With 6 prefabs and index 0, left
        // is -1 + 6 = 5 and farLeft is -2 + 6 = 4, while index 5 gives right 0 and farRight 1.
        // This stays in range only when there are at least two prefabs.
        int left = index - 1;
        left = left < 0 ? left + bigWordItemPrefabs.Length : left;

        int right = index + 1;
        right = right > bigWordItemPrefabs.Length - 1 ? right - bigWordItemPrefabs.Length : right;

        int farLeft = index - 2;
        farLeft = farLeft < 0 ? farLeft + bigWordItemPrefabs.Length : farLeft;

        int farRight = index + 2;
        farRight = farRight > bigWordItemPrefabs.Length - 1 ? farRight - bigWordItemPrefabs.Length : farRight;

        prefabIndex[0] = farLeft;
        prefabIndex[1] = left;
        prefabIndex[2] = middle;
        prefabIndex[3] = right;
        prefabIndex[4] = farRight;

        for (int i = 0; i < prefabIndex.Length; i++)
        {
            words[i] = pool.Get(bigWordItemPrefabs[prefabIndex[i]]);
        }

        // Positive direction: each word starts one socket lower and moves up a slot. The new
        // centre word goes from Bottom to Center, growing to scale 6 and alpha 1, while words[4]
        // sits invisible at BottomBottom.
        if (onMin1Off0Max1 > 0)
        {
            words[0].AnimIn01(0.5f, 0, TopSocket.position, TopTopSocket.position, outScale, outScale);
            words[1].AnimIn01(1, 0.5f, CenterSocket.position, TopSocket.position, centerScale, outScale);
            words[2].AnimIn01(0.5f, 1, BottomSocket.position, CenterSocket.position, outScale, centerScale);
            words[3].AnimIn01(0, 0.5f, BottomBottomSocket.position, BottomSocket.position, outScale, outScale);
            words[4].AnimIn01(0, 0, BottomBottomSocket.position, BottomBottomSocket.position, outScale, outScale);
        }
        else if (onMin1Off0Max1 < 0)
        {
            words[0].AnimIn01(0, 0, TopTopSocket.position, TopTopSocket.position, outScale, outScale);
            words[1].AnimIn01(0, 0.5f, TopTopSocket.position, TopSocket.position, outScale, outScale);
            words[2].AnimIn01(0.5f, 1, TopSocket.position, CenterSocket.position, outScale, centerScale);
            words[3].AnimIn01(1, 0.5f, CenterSocket.position, BottomSocket.position, centerScale, outScale);
            words[4].AnimIn01(0.5f, 0, BottomSocket.position, BottomBottomSocket.position, outScale, outScale);
        }
        else
        {
            words[0].AnimIn01(0, 0, TopTopSocket.position, TopTopSocket.position, outScale, outScale);
            words[1].AnimIn01(0, 0.5f, TopSocket.position, TopSocket.position, outScale, outScale);
            words[2].AnimIn01(0, 1, CenterSocket.position, CenterSocket.position, outScale, centerScale);
            words[3].AnimIn01(0, 0.5f, BottomSocket.position, BottomSocket.position, outScale, outScale);
            words[4].AnimIn01(0, 0, BottomBottomSocket.position, BottomBottomSocket.position, outScale, outScale);
        }
    }

    public void DestroyAll()
    {
        for (int i = 0; i < words.Length; i++)
        {
            if (words[i] != null)
            {
                pool.Release(words[i]);
                words[i] = null;
            }
        }

        // Clear destroys only pooled instances, so the visible words are released first to have
        // them destroyed too.
        pool.Clear();
    }

    public void FadeOutAll()
    {
        // Relies on PointerOnAndOff having filled every slot, since after DestroyAll all entries
        // are null.
        foreach (var i in words)
        {
            i.FadeAway();
        }
    }
}
