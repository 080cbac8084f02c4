/*
 * Drives the main menu visuals: the big-word menu items, the logo and the tutorial overlays. Each
 * tutorial is shown as a clone of a template object, placed over the template and then faded and
 * slid into view. The clone is kept in a field so that the matching Hide call can fade it out and
 * destroy it after 0.2. Every Show call first hides the clone it made earlier, so repeated calls
 * do not stack copies. Highlighting and fading of the menu items are passed on to the big-word
 * menu component.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class garterexGame_MenuView : MonoBehaviour
{
    public garterexBigWordMenu comp;
    /// <summary>
    /// This counts the item prefabs on the big-word menu, not the items that currently exist.
    /// </summary>
    public int BigWordItemCount => comp.BigWordItemPrefabs.Length;
    
    public Transform Logo;
    public Transform RecommendTutorial;
    public Transform JoystickControlTutorial;
    public Transform SwitchControlTutorial;
    public Transform KeyboardControlTutorial;

    private GameObject _recommendTutorialRoot;
    private GameObject _controlTutorialRoot;
    private GameObject _keyboardTutorialRoot;
    
    public TextMesh ConfirmText;
    public TextMesh CancelText;
    
    public void HideAll(bool immediately = false)
    {
        // Tweens on each ink renderer are stopped before the fade starts. With immediately set,
        // alpha drops to zero at once instead of fading over 0.4.
        var renderers = GetComponentsInChildren<a3InkSpriterMkIIIRenderer>();
        foreach (var renderer in renderers)
        {
            renderer.DOKill();
            if (immediately)
            {
                renderer.SetMultiplierAlpha(0f);
            }
            else
            {
                renderer.TweenIntenstiy(TimeScaleTree.ScaleType.General, 0f, 0.4f);
            }
        }
    }

    public void ResetLogo()
    {
        var renderers = Logo.GetComponentsInChildren<a3InkSpriterMkIIIRenderer>();
        foreach (var renderer in renderers)
        {
            renderer.SetMultiplier(Color.white);
        }
    }

    public void ShowRecommendTutorial()
    {
        HideRecommendTutorial();

        _recommendTutorialRoot = ShowTutorial(RecommendTutorial.gameObject);
    }

    public void HideRecommendTutorial()
    {
        // The field is never cleared. Once the delayed Destroy has run, Unity's destroyed-object
        // check makes this test false.
        if (_recommendTutorialRoot)
        {
            HideTutorial(_recommendTutorialRoot);
        }
    }

    public void ShowControlTutorial()
    {
        HideControlTutorial();

        var targetGo = default(GameObject);
        // Only Steam, WeGame and Switch have a control tutorial. Any other platform throws before
        // anything is shown.
        switch (garterexMultiPlatformManager.CurrentPlatform)
        {
            case garterexMultiPlatformManager.Platform.Steam:
            case garterexMultiPlatformManager.Platform.WeGame:
                targetGo = JoystickControlTutorial.gameObject;
                break;
            case garterexMultiPlatformManager.Platform.Switch:
                targetGo = SwitchControlTutorial.gameObject;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        _controlTutorialRoot = ShowTutorial(targetGo);
    }

    public void HideControlTutorial()
    {
        if (_controlTutorialRoot)
        {
            HideTutorial(_controlTutorialRoot);
        }
    }
    
    public void ShowKeyboardTutorial()
    {
        HideKeyboardTutorial();

        // keys[0] is used as the confirm key and keys[1] as the cancel key, so the array needs at
        // least two entries.
        var keys = CustomKeyboardHelper.GetCurrentKeyCodes();
        ConfirmText.text = keys[0].ToString();
        CancelText.text = keys[1].ToString();
        
        _keyboardTutorialRoot = ShowTutorial(KeyboardControlTutorial.gameObject);
    }

    public void HideKeyboardTutorial()
    {
        if (_keyboardTutorialRoot)
        {
            HideTutorial(_keyboardTutorialRoot);
        }
    }

    private static GameObject ShowTutorial(GameObject originalGo)
    {
        // The clone is created under the template's parent. Its world position and rotation are
        // then copied from the template, so it sits exactly on top of it.
        var copyGo = Instantiate(originalGo, originalGo.transform.parent, true);
        copyGo.SetActive(true);
        copyGo.transform.SetPositionAndRotation(originalGo.transform.position, originalGo.transform.rotation);

        var comps = copyGo.GetComponentsInChildren<a3InkSpriterMkIIIRenderer>();
        foreach (var comp in comps)
        {
            comp.SetMultiplierAlpha(0f);
            // Each renderer starts fully transparent and tweens to intensity 1 over 0.35.
            comp.TweenIntenstiy(TimeScaleTree.ScaleType.General, 1f, 0.35f);
        }

        var texts = copyGo.GetComponentsInChildren<TextMesh>();
        foreach (var text in texts)
        {
            // Color.clear also zeroes the RGB channels, and only alpha is tweened afterwards. The
            // text therefore ends black at 0.6 alpha.
            text.color = Color.clear;
            TimeScaleDOTween.To(
                TimeScaleTree.ScaleType.General, 
                () => text.color.a, 
                (a) =>
                {
                    var color = text.color;
                    color.a = a;
                    text.color = color;
                }, 0.6f, 0.35f);
        }

        // From() starts the clone 0.3 below its local Y, and it rises into place over 0.35.
        TimeScaleDOTween.DOLocalMoveY(
            TimeScaleTree.ScaleType.General, copyGo.transform, copyGo.transform.localPosition.y - 0.3f, 0.35f).From();

        return copyGo;
    }

    private static void HideTutorial(GameObject originalGo)
    {
        void DestroySelf()
        {
            Destroy(originalGo);
        }
        
        var comps = originalGo.GetComponentsInChildren<a3InkSpriterMkIIIRenderer>();
        foreach (var comp in comps)
        {
            comp.DOKill();
            comp.TweenIntenstiy(TimeScaleTree.ScaleType.General, 0f, 0.2f);
        }

        var texts = originalGo.GetComponentsInChildren<TextMesh>();
        foreach (var text in texts)
        {
            TimeScaleDOTween.To(
                TimeScaleTree.ScaleType.General, 
                () => text.color.a,
                (a) =>
                {
                    var color = text.color;
                    color.a = a;
                    text.color = color;
                }, 0f, 0.2f);
        }
        
        // The Destroy is delayed 0.2 so that it matches the length of the fades above.
        TimeScaleDOTween.DelayedCall(TimeScaleTree.ScaleType.General, 0.2f, DestroySelf);
    }
    //==============================

    public void HighlightBigWordItem(int index, bool movedDown)
    {
        // Passes 1 when the cursor moved down and -1 when it moved up. SetDefaultBigWordItem
        // passes 0 instead.
        comp.PointerOnAndOff( index, movedDown ? 1 : -1 );
    }

    public void SetDefaultBigWordItem(int index)
    {
        comp.PointerOnAndOff( index, 0 );
    }



    public void FadeOutBigWords()
    {
        comp.FadeOutAll();
    }

    public void DestroyBigWords()
    {
        comp.DestroyAll();
    }
    
}
