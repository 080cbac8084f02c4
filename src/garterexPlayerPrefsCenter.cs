/*
 * Persists the language and four key bindings (confirm and cancel for the left and right side) in
 * PlayerPrefs. The load methods read stored values, falling back to the system language or to
 * fixed default keys, and apply them to garterexLocalizationCenter and garterexInputDeviceManager;
 * the save methods write the applied values back. CheckToAddPrefsItem stores missing items after
 * loading, and CheckToDeletePrefsItem removes stored values that match no enum member, then
 * refills them.
 */
using UnityEngine;

#region Enumerates

#endregion

#region AutoCodeGen

#endregion

public static class garterexPlayerPrefsCenter
{
    /// <summary>
    /// Only English, Chinese (plain and simplified to Cns, traditional to Cnt) and Japanese get a
    /// matching type; every other language, Unknown included, falls back to Eng.
    /// </summary>
    private static garterexLocalizationCenter.Type GetAppropriateLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                return garterexLocalizationCenter.Type.Eng;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
                return garterexLocalizationCenter.Type.Cns;
            case SystemLanguage.ChineseTraditional:
                return garterexLocalizationCenter.Type.Cnt;
            case SystemLanguage.Japanese:
                return garterexLocalizationCenter.Type.Jpn;
            case SystemLanguage.Afrikaans:
            case SystemLanguage.Arabic:
            case SystemLanguage.Basque:
            case SystemLanguage.Belarusian:
            case SystemLanguage.Bulgarian:
            case SystemLanguage.Catalan:
            case SystemLanguage.Czech:
            case SystemLanguage.Danish:
            case SystemLanguage.Dutch:
            case SystemLanguage.Estonian:
            case SystemLanguage.Faroese:
            case SystemLanguage.Finnish:
            case SystemLanguage.French:
            case SystemLanguage.German:
            case SystemLanguage.Greek:
            case SystemLanguage.Hebrew:
            case SystemLanguage.Hungarian:
            case SystemLanguage.Icelandic:
            case SystemLanguage.Indonesian:
            case SystemLanguage.Italian:
            case SystemLanguage.Korean:
            case SystemLanguage.Latvian:
            case SystemLanguage.Lithuanian:
            case SystemLanguage.Norwegian:
            case SystemLanguage.Polish:
            case SystemLanguage.Portuguese:
            case SystemLanguage.Romanian:
            case SystemLanguage.Russian:
            case SystemLanguage.SerboCroatian:
            case SystemLanguage.Slovak:
            case SystemLanguage.Slovenian:
            case SystemLanguage.Spanish:
            case SystemLanguage.Swedish:
            case SystemLanguage.Thai:
            case SystemLanguage.Turkish:
            case SystemLanguage.Ukrainian:
            case SystemLanguage.Unknown:
            case SystemLanguage.Vietnamese:
                return garterexLocalizationCenter.Type.Eng;
            default:
                return garterexLocalizationCenter.Type.Eng;
        }
    }

    // A new install has no items yet: they are added with their defaults; saved items are loaded.
    public static void CheckToAddPrefsItem()
    {
        // Loading first matters: the saves below write whatever the load applied, so a missing
        // item is stored as the default the load used.
        LoadLanguage();
        LoadKeycode();
        if (!PlayerPrefs.HasKey("Language"))
        {
            SaveLanguage();
        }

        if (!PlayerPrefs.HasKey("LeftConfirm") || !PlayerPrefs.HasKey("LeftCancel") ||
            !PlayerPrefs.HasKey("RightConfirm") || !PlayerPrefs.HasKey("RightCancel"))
        {
            SaveKeycode();
        }
    }

    // Items holding a value the game has no language or key for are deleted and added again with their defaults.
    public static void CheckToDeletePrefsItem()
    {
        var deleted = false;
        // PlayerPrefs.GetInt returns 0 for a missing key, so a missing item is deleted only if 0
        // is not a defined value; for the keys 0 is KeyCode.None, so missing key items pass and
        // are left to CheckToAddPrefsItem.
        if (!System.Enum.IsDefined(typeof(garterexLocalizationCenter.Type), PlayerPrefs.GetInt("Language")))
        {
            PlayerPrefs.DeleteKey("Language");
            deleted = true;
        }

        foreach (var item in new[] { "LeftConfirm", "LeftCancel", "RightConfirm", "RightCancel" })
        {
            if (!System.Enum.IsDefined(typeof(KeyCode), PlayerPrefs.GetInt(item)))
            {
                PlayerPrefs.DeleteKey(item);
                deleted = true;
            }
        }

        if (deleted)
        {
            // Reloads and rewrites the deleted items with their defaults; items that passed the
            // check are read back unchanged.
            CheckToAddPrefsItem();
        }
    }

    public static void LoadLanguage()
    {
        var language = GetAppropriateLanguage();
        Debug.Log($"DefaultLanguage {language}");
        // A stored value takes precedence over the system language; the int is cast straight to
        // the enum.
        var currentType = (garterexLocalizationCenter.Type)PlayerPrefs.GetInt("Language", (int)language);
        garterexLocalizationCenter.Instance.SetType(currentType);
        Debug.Log($"LoadLanguage {currentType}");
    }

    public static void SaveLanguage()
    {
        PlayerPrefs.SetInt("Language", (int)garterexLocalizationCenter.Instance.CurrentType);
        Debug.Log($"SaveLanguage {garterexLocalizationCenter.Instance.CurrentType}");
    }

    public static void LoadKeycode()
    {
        var keys = new KeyCode[4];
        // Defaults are F and G for the left side and Home and End for the right; the first SetKey
        // argument is true for the Left items and false for the Right items, as in SaveKeycode.
        var confirm0 = PlayerPrefs.GetInt("LeftConfirm", (int)KeyCode.F);
        keys[0] = (KeyCode)confirm0;
        var cancel0 = PlayerPrefs.GetInt("LeftCancel", (int)KeyCode.G);
        keys[1] = (KeyCode)cancel0;
        var confirm1 = PlayerPrefs.GetInt("RightConfirm", (int)KeyCode.Home);
        keys[2] = (KeyCode)confirm1;
        var cancel1 = PlayerPrefs.GetInt("RightCancel", (int)KeyCode.End);
        keys[3] = (KeyCode)cancel1;
        garterexInputDeviceManager.SetKey(true, "Confirm", keys[0]);
        garterexInputDeviceManager.SetKey(true, "Cancel", keys[1]);
        garterexInputDeviceManager.SetKey(false, "Confirm", keys[2]);
        garterexInputDeviceManager.SetKey(false, "Cancel", keys[3]);
        Debug.Log($"LoadKeycode {keys[0]} {keys[1]} {keys[2]} {keys[3]}");
    }

    /// <summary>
    /// Writes the bindings garterexInputDeviceManager currently holds, so a rebinding must be
    /// applied there before this call.
    /// </summary>
    public static void SaveKeycode()
    {
        var leftConfirmKey = garterexInputDeviceManager.GetKey(true, "Confirm");
        var leftCancelKey = garterexInputDeviceManager.GetKey(true, "Cancel");
        var rightConfirmKey = garterexInputDeviceManager.GetKey(false, "Confirm");
        var rightCancelKey = garterexInputDeviceManager.GetKey(false, "Cancel");
        PlayerPrefs.SetInt("LeftConfirm", (int)leftConfirmKey);
        PlayerPrefs.SetInt("LeftCancel", (int)leftCancelKey);
        PlayerPrefs.SetInt("RightConfirm", (int)rightConfirmKey);
        PlayerPrefs.SetInt("RightCancel", (int)rightCancelKey);
        Debug.Log($"SaveKeycode {leftConfirmKey} {leftCancelKey} {rightConfirmKey} {rightCancelKey}");
    }
}
