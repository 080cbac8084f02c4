/*
 * Each frame, scales the simulation speed of every child particle system, inactive ones included,
 * by the General or Moment channel, chosen by RealOrMoment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeScaleParticleSystem : MonoBehaviour
{
    public bool RealOrMoment = true;
    public List<Pair> PsList = new List<Pair>();
    
    [Serializable]
    public class Pair
    {
        public ParticleSystem Ps;
        public float DefaultSimulateSpeed;
    }
    
    private void Awake()
    {
        foreach(var item in GetComponentsInChildren<ParticleSystem>(true))
        {
            var pair = new Pair();
            pair.Ps = item;
            pair.DefaultSimulateSpeed = item.main.simulationSpeed;
            PsList.Add(pair);
        }
    }

    private void Update() => ApplyScale();

    public void ApplyScale()
    {
        float scale = RealOrMoment?TimeScaleTree.GeneralScale:TimeScaleTree.MomentScale;
        foreach(var item in PsList)
        {
            var tempMain = item.Ps.main;
            // The base speed captured in Awake is multiplied, not replaced: a base of 2 under a
            // Moment scale of 0.5 runs at 1.
            tempMain.simulationSpeed = item.DefaultSimulateSpeed * scale;
        }
    }
}
