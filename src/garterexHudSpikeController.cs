/*
 * Keeps a singleton list of pawns that can raise spikes, plus the spike groups in the scene.
 * Update prunes destroyed or dead pawns, then picks one group per frame, round-robin by frame
 * count, to show spikes near the remaining pawns. The rebuild methods pass side flags in the order
 * up, right, down, left, which matches the edge order in BuildSpikes.
 */
using System.Collections.Generic;
using UnityEngine;

public class garterexHudSpikeController : MonoBehaviour
{
    [System.Serializable]
    public class Pack
    {
        public garterexHudSpikeGroup SpikeGroup;
        public bool Up = true;
        public bool Right = true;
        public bool Down = true;
        public bool Left = true;
    }
    public List<garterexPawn> Target;

    public float TriggerDistance = 2.75f;

    public GameObject SpikePrefab;

    public Pack[] TargetCollider;


    private static garterexHudSpikeController instance;

    public static garterexHudSpikeController Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // Iterates backward so RemoveAt never skips an entry.
        for (int i = Target.Count - 1; i >= 0; --i)
        {
            if ((!Target[i]) || (!Target[i].IsBattleAlive))
            {
                Target.RemoveAt(i);
            }
        }

        // TriggerNear compares squared lengths, so 2.75 becomes 7.5625.
        float tdSqr = TriggerDistance * TriggerDistance;
        // With 4 packs, each group is checked every 4th frame. TargetCollider must not be empty,
        // since an integer modulo by zero throws.
        int index = Time.frameCount % TargetCollider.Length;
        TargetCollider[index].SpikeGroup.TriggerNear(Target, tdSqr);
    }

    /// <summary>
    /// Does the same rebuild as RefreshAllPacks, and is also reachable from the inspector's context
    /// menu.
    /// </summary>
    [ContextMenu("Refresh Spikes")]
    public void RefreshSpikes()
    {
        for (int i = 0; i < TargetCollider.Length; ++i)
        {
            TargetCollider[i].SpikeGroup.BuildSpikes(SpikePrefab, new bool[] {
                    TargetCollider[i].Up,
                    TargetCollider[i].Right,
                    TargetCollider[i].Down,
                    TargetCollider[i].Left  } );
        }
    }

    public void RefreshAllPacks()
    {
        foreach (Pack pack in TargetCollider)
        {
            RefreshPack(pack);
        }
    }

    public void RefreshPack(Pack pack)
    {
        pack.SpikeGroup.BuildSpikes(SpikePrefab, new bool[] {
            pack.Up,
            pack.Right,
            pack.Down,
            pack.Left  });
    }

    /// <summary>
    /// Matches on the spike group component of the given object; returns null when no pack holds
    /// it.
    /// </summary>
    public Pack FindPack(MonoBehaviour behaviour)
    {
        var st = behaviour.GetComponent<garterexHudSpikeGroup>();
        foreach (Pack pack in TargetCollider)
        {
            if (pack.SpikeGroup == st)
            {
                return pack;
            }
        }
        return null;
    }
}
