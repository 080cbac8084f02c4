/*
 * Wraps the PoolManager pool named "Effect". Spawn takes an instance from that pool and makes sure
 * it carries an a3EffectObject. It then clears leftover particles, parents the instance under a
 * shared container, places it and optionally attaches a follow target. Despawn, IsInUse and
 * DespawnAll hand instances back or query them.
 */
using PathologicalGames;
using UnityEngine;

/// <summary> 特效池 </summary>
public static class a3EffectPool
{
    private static Transform s_ContainerRoot;

    public static bool IsDespawningAll;

    /// <summary> 特效池容器 不存在時才會生出他 </summary>
    public static Transform Container
    {
        get
        {
            // Unity's destroyed-object check makes this create the container again if it was never
            // made or has been destroyed.
            if (!s_ContainerRoot)
            {
                s_ContainerRoot = new GameObject("EffectContainer").transform;
            }

            return s_ContainerRoot;
        }
    }

    /// <summary> 取得特效池 </summary>
    private static SpawnPool EffectPool
    {
        // The pool is looked up by name on every access, unlike DespawnAll, which tolerates a
        // missing pool through TryGetValue.
        get { return PoolManager.Pools["Effect"]; }
    }

    /// <summary> 從池裡面先生出一個對象出來 </summary>
    public static a3EffectObject Spawn(string effectName, Vector3 pos, Quaternion rot)
    {
        return Spawn(EffectPool.Spawn(effectName), pos, rot, null);
    }

    /// <summary> 從池裡面先生出一個對象出來 </summary>
    public static a3EffectObject Spawn(string effectName, Vector3 pos, Quaternion rot, Transform trans)
    {
        return Spawn(EffectPool.Spawn(effectName), pos, rot, trans);
    }

    /// <summary> 把生出去的對象回收到池裡 </summary>
    public static void Despawn(Transform effectBody)
    {
        // Despawned instances are reparented under the pool's own transform, which moves them out
        // of Container.
        EffectPool.Despawn(effectBody, EffectPool.transform);
    }

    /// <summary> 判斷該props是不是被生出去在外面使用 對象本身 </summary>
    public static bool IsInUse(Transform body)
    {
        return EffectPool.IsSpawned(body);
    }

    /// <summary> 設定生出的特效 位置 旋轉與跟隨對象 </summary>
    private static a3EffectObject Spawn(Transform effectBody, Vector3 pos, Quaternion rot, Transform follow)
    {
        var effectObject = effectBody.GetComponent<a3EffectObject>();
        if (!effectObject)
        {
            effectObject = effectBody.gameObject.AddComponent<a3EffectObject>();
        }

        // Removes particles left over from the instance's previous use before it is placed again.
        effectObject.Clear_Ps();
        Transform tf = effectObject.transform;
        tf.parent = Container;
        tf.position = pos;
        tf.rotation = rot;
        if (follow)
            effectObject.Follow_UsingLocalValue(pos, rot, follow);

        return effectObject;
    }

    /// <summary> 回收所有生出去的特效 </summary>
    public static void DespawnAll()
    {
        // IsDespawningAll is true only for the duration of this call, so code that runs during the
        // mass despawn can tell it apart from a single despawn.
        IsDespawningAll = true;
        SpawnPool pool;
        PoolManager.Pools.TryGetValue("Effect", out pool);
        if (pool)
        {
            Debug.Log("DespawnAll!");
            pool.DespawnAll();
        }

        IsDespawningAll = false;
    }
}
