/*
 * Controls one pooled particle effect. Each frame it returns itself to a3EffectPool once its
 * particles have died. When a follow target is set, it keeps a fixed offset to that target and
 * returns itself to the pool once the target is inactive. The other methods play, stop and clear
 * the cached ParticleSystem.
 */
using EvroVel.Tool;
using UnityEngine;

/// <summary> Effect在特效池的ControlScript </summary>
public class a3EffectObject : MonoBehaviour
{
    private ParticleSystem m_Ps;

    private TimeScaleParticleSystem m_TimeScalePs;


    /// <summary> 當沒有粒子活著的時候清除他 回到特效 </summary>
    public bool AutoDestroy = true;


    public Transform Follow;
    public Vector3 LocalPosInFollow;
    public Quaternion LocalRotInFollow;

    /// <summary> 自己 有快取的ParticleSystem </summary>
    public ParticleSystem ParticleSystem
    {
        get { return m_Ps; }
    }

    /// <summary> 自己 有快取 所被掛載的TimeScaleParticleSystem </summary>
    public TimeScaleParticleSystem TimeScalePs
    {
        get { return m_TimeScalePs; }
    }

    /// 當被生成出來時
    private void Awake()
    {
        m_Ps = gameObject.GetComponent<ParticleSystem>();
        m_TimeScalePs = gameObject.GetComponent<TimeScaleParticleSystem>();
    }

    private void OnDestroy()
    {
    }

    /// 開始的時候
    private void Start()
    {
    }

    /// 每Update判斷
    private void Update()
    {
        // IsAlive(true) counts child particle systems too, so all nested emitters must finish
        // before the effect is returned.
        if (AutoDestroy && !m_Ps.IsAlive(true))
        {
            Clear();
        }

        // Clear above sets Follow to null, so an expired effect skips this branch in the same
        // frame.
        if (Follow)
        {
            if (Follow.gameObject.activeInHierarchy)
            {
                transform.position = Follow.TransformPoint(LocalPosInFollow);
                transform.rotation = Follow.TransformRotation(LocalRotInFollow);
                return;
            }

            Clear();
        }
    }

    public void Clear()
    {
        Follow = null;
        LocalPosInFollow = Vector3.zero;
        LocalRotInFollow = Quaternion.identity;

        // The IsInUse check lets Clear run on an instance already back in the pool without
        // despawning it again.
        if (a3EffectPool.IsInUse(transform))
            a3EffectPool.Despawn(transform);
    }

    public void Stop(float delay = 0f)
    {
        if (delay <= 0f)
        {
            m_Ps.Stop(true);
            return;
        }

        // A positive delay runs on the General time scale, so slowing or pausing that scale also
        // postpones the stop.
        TimeScaleDOTween.DelayedCall(TimeScaleTree.ScaleType.General, delay, () => { m_Ps.Stop(true); });
    }

    public void Clear_Ps()
    {
        m_Ps.Clear(true);
    }

    /// <summary>
    /// onComplete runs only when the play state actually changes; turning on an effect that is
    /// already playing, or off one already stopped, skips it.
    /// </summary>
    public void Switch(bool isOn, System.Action onComplete = null)
    {
        if (isOn)
        {
            if (!m_Ps.isPlaying)
            {
                m_Ps.Play();
                if (onComplete != null)
                {
                    onComplete();
                }
            }

            return;
        }

        if (m_Ps.isPlaying)
        {
            m_Ps.Stop();

            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    /// <summary> 跟隨目標transform </summary>
    /// <param name="pos"> 在transform裡的位置 </param>
    /// <param name="rot"> 在transform裡的旋轉 </param>
    /// <param name="tf"> 要跟隨 transform </param>
    public void Follow_UsingLocalValue(Vector3 pos, Quaternion rot, Transform tf)
    {
        Follow = tf;
        // Stores the world pose as offsets in tf's space, which Update turns back into a world
        // pose as tf moves.
        LocalPosInFollow = tf.InverseTransformPoint(pos);
        LocalRotInFollow = tf.InverseTransformRotation(rot);
    }
}
