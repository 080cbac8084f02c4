/*
 * Shows what one player is currently choosing during character selection. That is either a weapon
 * preview with its name board and skill panel, or a ready, lock, coming-soon, DLC or wait marker.
 * Initialize must run first, because it stores the side and fetches that side's sockets from
 * garterexGameState_Select. Every Show method except ShowAccetpt begins with Reset, so only one
 * state is visible at a time. ShowPending slides the name board, weapon and skill panel in one
 * after another.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary> 選角階段的一個正在選擇中的 garterexSelector </summary>
public class garterexSelectorPending : MonoBehaviour
{
    public a3InkSpriterMkIIIRenderer NameBoardRenderer;

    public a3InkSpriterMkIIIRenderer IntroBoardRenderer;
    public a3InkSpriterMkIIIRenderer ReadyRenderer;
    public a3InkSpriterMkIIIRenderer LockRenderer;
    public a3InkSpriterMkIIIRenderer ComingSoonRenderer;
    public a3InkSpriterMkIIIRenderer InDlcRenderer;
    public a3InkSpriterMkIIIRenderer WaitRenderer;
    private garterexWeapon m_Weapon;
    private garterexSkillText m_SkillText;
    private garterexSelectSockets m_Sockets;
    private bool m_IsLeftPlayer;

    private readonly List<Tween> m_WeaponTweens = new List<Tween>();

    /// <summary> 初始化 </summary>
    public void Initialize(bool isLeftPlayer)
    {
        // m_Sockets is set only here, and the Show methods that place markers or previews read it.
        m_IsLeftPlayer = isLeftPlayer;
        m_Sockets = garterexGameState_Select.Instance.View.GetSelectSockets(isLeftPlayer);
        Reset();
    }

    private void Reset()
    {
        // Kills every tween in the list that is still active, including sequences from earlier
        // ShowPending calls; finished ones are skipped.
        foreach (var tween in m_WeaponTweens)
        {
            if (tween != null && tween.IsActive())
            {
                tween.Kill();
            }
        }

        ReadyRenderer.gameObject.SetActive(false);
        LockRenderer.gameObject.SetActive(false);
        ComingSoonRenderer.gameObject.SetActive(false);
        InDlcRenderer.gameObject.SetActive(false);
        WaitRenderer.gameObject.SetActive(false);

        if (m_Weapon)
        {
            // Destroy with an argument is UnityEngine.Object.Destroy, so the old weapon and skill
            // panel are removed at the end of the frame.
            Destroy(m_Weapon.gameObject);
        }

        NameBoardRenderer.gameObject.SetActive(false);
        if (m_SkillText)
        {
            Destroy(m_SkillText.gameObject);
        }
    }

    public void ShowAccetpt()
    {
        // Does not call Reset, so the marker and position set by ShowReady stay as they are.
        ReadyRenderer.TweenIntenstiy(TimeScaleTree.ScaleType.General, 0f, 0.4f, 0f, null);
    }

    public void ShowWait()
    {
        Reset();
        WaitRenderer.gameObject.SetActive(true);
        WaitRenderer.transform.position = m_Sockets.LockSocket.position;
    }

    public void ShowLock()
    {
        Reset();

        LockRenderer.gameObject.SetActive(true);
        LockRenderer.transform.position = m_Sockets.LockSocket.position;
    }

    public void ShowComingSoon()
    {
        Reset();

        ComingSoonRenderer.gameObject.SetActive(true);
        ComingSoonRenderer.transform.position = m_Sockets.LockSocket.position;
    }

    public void ShowInDlc()
    {
        Reset();

        InDlcRenderer.gameObject.SetActive(true);
        InDlcRenderer.transform.position = m_Sockets.LockSocket.position;
    }

    public void ShowReady()
    {
        Reset();

        ReadyRenderer.gameObject.SetActive(true);
        var tf = ReadyRenderer.transform;
        // With From(), the scale jumps to 2.4 and settles back to the 1.8 set here over 0.12 s.
        // DOKill first stops earlier tweens that target this transform.
        tf.localScale = Vector3.one * 1.8f;
        tf.position = m_Sockets.ReadySocket.position;
        tf.DOKill();
        TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, tf, Vector3.one * 2.4f, 0.12f)
            .From();
        ReadyRenderer.SetMultiplierAlpha(0f);
        ReadyRenderer.TweenIntenstiy(TimeScaleTree.ScaleType.General, 1f, 0.08f, 0f, null);
    }

    public void ShowPending(int pawnTypeId, int skinIndex)
    {
        Reset();

        var weaponPrefab = garterexPrefabManager.Instance.GetWeaponPrefab(pawnTypeId);

        m_Weapon = Instantiate(weaponPrefab).GetComponent<garterexWeapon>();

        m_Weapon.SetFace(!m_IsLeftPlayer);
        m_Weapon.SetSkin(m_IsLeftPlayer);

        // Physics simulation is turned off so the preview weapon stays at its socket.
        m_Weapon.Rigidbody.simulated = false;
        // UseHorizontalNameBoard picks the weapon socket, picks the name board socket below, and
        // is passed to the skill panel.
        var sock = garterexLocalizationCenter.Instance.UseHorizontalNameBoard
            ? m_Sockets.PendingWeaponSocketHorizontal
            : m_Sockets.PendingWeaponSocketVertical;
        m_Weapon.Rigidbody.transform.SetPositionAndRotation(sock.position, sock.rotation);

        var nameBoardSock = garterexLocalizationCenter.Instance.UseHorizontalNameBoard
            ? m_Sockets.PendingNameBoardSocketHorizontal
            : m_Sockets.PendingNameBoardSocketVerticle;
        NameBoardRenderer.gameObject.SetActive(true);
        NameBoardRenderer.transform.position = nameBoardSock.position;
        NameBoardRenderer.Renderer.sprite = garterexPrefabManager.Instance.GetTypeSelectorName(pawnTypeId);

        var skillPanelPrefab = garterexPrefabManager.Instance.SkillPanelVertiPrefab;

        // The vertical skill panel prefab is used in both layouts. When ShowSkill is off it is
        // still created, stopped and animated in, but not moved to the skill socket.
        m_SkillText = Instantiate(skillPanelPrefab).GetComponent<garterexSkillText>();
        if (garterexLocalizationCenter.Instance.ShowSkill)
        {
            m_SkillText.ResetSkillPerform(garterexLocalizationCenter.Instance.UseHorizontalNameBoard);
            m_SkillText.Flip(m_IsLeftPlayer);
            m_SkillText.StartSkillStudy(pawnTypeId);
            m_SkillText.transform.position = m_Sockets.PendingSkillSocket.transform.position;
        }
        else
        {
            m_SkillText.StopSkillStudy();
        }

        {
            var tf = NameBoardRenderer.transform;
            tf.DOKill();

            // With From(), the board starts 0.4 units along its own right axis, negative for the
            // left player, and slides back to its socket in 0.16 s.
            Tween tween =
                TimeScaleDOTween.DOMove(TimeScaleTree.ScaleType.General, tf,
                        tf.position + tf.right * (m_IsLeftPlayer ? -0.4f : 0.4f), 0.16f, false)
                    .From();
            m_WeaponTweens.Add(tween);
        }
        {
            var tf = m_Weapon.transform;
            tf.DOKill();
            tf.gameObject.SetActive(false);
            // The weapon's offset uses world right rather than the transform's right, and the
            // weapon stays hidden for 0.12 s before its slide starts.
            var tween = TimeScaleDOTween
                .DOMove(TimeScaleTree.ScaleType.General, tf,
                    tf.position + Vector3.right * (m_IsLeftPlayer ? -0.4f : 0.4f), 0.16f, false)
                .From();

            Sequence tweenB = DOTween.Sequence();
            tweenB.AppendInterval(0.12f);
            tweenB.AppendCallback(() => tf.gameObject.SetActive(true));
            tweenB.Append(tween);
            m_WeaponTweens.Add(tweenB);
        }
        {
            var tf = m_SkillText.transform;
            tf.DOKill();
            tf.gameObject.SetActive(false);

            Tween tween =
                TimeScaleDOTween.DOMove(TimeScaleTree.ScaleType.General, tf,
                        tf.position + Vector3.right * (m_IsLeftPlayer ? -0.4f : 0.4f), 0.16f, false)
                    .From();

            Sequence tweenB = DOTween.Sequence();
            // The skill panel appears at 0.24 s, after the name board at 0 and the weapon at 0.12,
            // which gives a staggered entrance.
            tweenB.AppendInterval(0.24f);
            tweenB.AppendCallback(() => m_SkillText.gameObject.SetActive(true));
            tweenB.Append(tween);
            m_WeaponTweens.Add(tweenB);
        }
    }

    /// <summary> 摧毀自身 </summary>
    public void Destroy()
    {
        // Removes the instances this selector created, then its own GameObject. Destroy calls with
        // an argument resolve to UnityEngine.Object.Destroy, not to this method.
        if (m_Weapon)
        {
            Destroy(m_Weapon.gameObject);
        }

        if (m_SkillText)
        {
            Destroy(m_SkillText.gameObject);
        }

        Destroy(gameObject);
    }
}
