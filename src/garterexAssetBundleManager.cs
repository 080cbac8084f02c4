/*
 * Loads a fixed list of asset bundles from the streaming assets folder in a coroutine and keeps
 * every asset of each bundle in memory, tagged with an integer prefix, so callers can later
 * instantiate one prefix group under a parent. LoadAll starts LoadAllRoutine, which walks
 * AllAssetBundleConfigs in array order and runs LoadAssetBundle as a nested coroutine for each
 * entry, so bundles load strictly one at a time. Each completed bundle comes back through a
 * callback that appends a pack and advances loadProgress01. After the last bundle every bundle
 * container is unloaded and Inited turns true, so callers should wait for Inited before
 * InstantiateByPrefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class garterexAssetBundleManager : MonoBehaviour
{
    // 静态加载一定需要的
    public static readonly AssetBundleConfig[] AllAssetBundleConfigs = new[]
    {
        new AssetBundleConfig("font", -2),
        new AssetBundleConfig("localizationcenter", -1),

        new AssetBundleConfig("battlehudcanvas", 0),
        new AssetBundleConfig("defaultbattleground", 0),
        new AssetBundleConfig("facelivesystem", 0),
        new AssetBundleConfig("momentdirector", 0),
        new AssetBundleConfig("prefabmanager", 0),
        new AssetBundleConfig("timescaletree", 0),

        new AssetBundleConfig("game", 1),
        new AssetBundleConfig("effectpool", 1),
        new AssetBundleConfig("battlecamera", 1),
        new AssetBundleConfig("battlefieldmanager", 1),
    };

    public struct AssetBundlePack
    {
        public string BundleName;
        public AssetBundle myAssetBundle;
        public int Prefix;
        public UnityEngine.Object[] prefabs;
    }

    public struct AssetBundleConfig
    {
        public readonly string BundleName;
        public readonly int Prefix; // -2: Font, -1: LocalizationCenter, 0: BattleHudCanvas, 1: BattleSystem

        public AssetBundleConfig(string bundleName, int prefix)
        {
            BundleName = bundleName;
            Prefix = prefix;
        }
    }

    private static garterexAssetBundleManager instance;
    private bool inited;
    private float loadProgress01;

    private readonly List<AssetBundlePack> loadedPacks = new List<AssetBundlePack>();

    public static garterexAssetBundleManager Instance { get { return instance; } }
    public bool Inited { get { return inited; } }
    public float LoadAllObjProgress01 { get { return loadProgress01; } }


    private void Awake()
    {
        instance = this;
    }

    public void LoadAll()
    {
        StartCoroutine(LoadAllRoutine());
    }

    public void InstantiateByPrefix(int prefix, Transform parent)
    {
        // Packs are matched in load order, so prefab groups appear in config order; packs still
        // loading are not yet in the list.
        foreach (var assetBundlePack in loadedPacks)
        {
            if (assetBundlePack.Prefix == prefix)
            {
                foreach (var prefab in assetBundlePack.prefabs)
                {
                    // Passing true keeps each asset's world position instead of making its stored
                    // position relative to the parent.
                    Instantiate(prefab, parent, true);
                }
            }
        }
    }

    private IEnumerator LoadAllRoutine()
    {
        yield return new WaitForSeconds(0.5f);

        foreach (var curConfig in AllAssetBundleConfigs)
        {
            // Yielding the enumerator makes Unity run it as a nested coroutine, so the next config
            // starts only after this bundle and all of its assets are loaded.
            yield return LoadAssetBundle(curConfig.BundleName, UpdateLoadingProgress, (loadedBundle, assetObjs) =>
            {
                var loadedPack = new AssetBundlePack()
                {
                    BundleName = curConfig.BundleName,
                    myAssetBundle = loadedBundle,
                    Prefix = curConfig.Prefix,
                    prefabs = assetObjs
                };

                loadedPacks.Add(loadedPack);
                // Counts whole bundles: with the 12 configs, the first completed pack sets 1/12 ≈
                // 0.083.
                loadProgress01 = loadedPacks.Count * 1f / AllAssetBundleConfigs.Length;
            });
        }

        // Unload(false) drops each bundle container but keeps the asset objects already loaded, so
        // the stored prefabs stay usable for instantiation.
        foreach (var pack in loadedPacks)
        {
            pack.myAssetBundle.Unload(false);
        }

        yield return new WaitForSeconds(0.5f);

        inited = true;
        yield break;
    }

    private static IEnumerator LoadAssetBundle(string bundleName, Action progressCallback, Action<AssetBundle, UnityEngine.Object[]> completeCallback)
    {
        // Synchronous read of the whole file, e.g. StreamingAssets/StandaloneWindows64/font; a
        // missing file throws and stops the coroutine.
        var dataBytes = File.ReadAllBytes(GetAssetBundleFolder() + bundleName);
        var bundleRequest = AssetBundle.LoadFromMemoryAsync(dataBytes);
        yield return new WaitWhile(() => !bundleRequest.isDone);
        // Called once the bundle itself is loaded but before its assets are, giving a half step of
        // progress.
        progressCallback();
        Debug.Log("Load asset bundle: " + bundleRequest.assetBundle.name);

        var loadedBundle = bundleRequest.assetBundle;
        var assetFileNames = loadedBundle.GetAllAssetNames();

        var assetObjs = new List<UnityEngine.Object>();
        foreach (var fname in assetFileNames)
        {
            var asyncLoadRequest = loadedBundle.LoadAssetAsync<UnityEngine.Object>(fname);
            // Assets load one at a time, each awaited before the next request starts.
            yield return new WaitWhile(() => !asyncLoadRequest.isDone);
            Debug.Log("Load asset: " + asyncLoadRequest.asset.name);
            assetObjs.Add(asyncLoadRequest.asset);
        }
        completeCallback(bundleRequest.assetBundle, assetObjs.ToArray());
    }

    private void UpdateLoadingProgress()
    {
        // Half-step progress for the bundle in flight: with none loaded yet and 12 configs, (0 +
        // 0.5) / 12 ≈ 0.042.
        loadProgress01 = (loadedPacks.Count + 0.5f) / AllAssetBundleConfigs.Length;
    }

    /// <summary>
    /// Waits the same two half-second pauses as LoadAllRoutine and sets inited without loading any
    /// bundle, leaving loadedPacks empty.
    /// </summary>
    private IEnumerator SkipLoadRoutine()
    {
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(0.5f);

        inited = true;
        yield break;
    }

    private static string GetAssetBundleFolder()
    {
        return Application.streamingAssetsPath + "/StandaloneWindows64/";
    }

}
