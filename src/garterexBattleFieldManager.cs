/*
 * Keeps the most recently awakened instance as a static singleton. Switch shows one battlefield
 * from AllBattleField and hides the rest.
 */
using UnityEngine;

public class garterexBattleFieldManager : MonoBehaviour
{
    public static garterexBattleFieldManager Instance => _me;
    private static garterexBattleFieldManager _me;
    private int idx;

    public Transform[] AllBattleField;

    private void Awake()
    {
        _me = this;
    }

    public void Switch(int idx)
    {
        foreach (var item in AllBattleField)
        {
            item.gameObject.SetActive(false);
        }

        // An idx outside AllBattleField throws here, after every field has already been hidden.
        AllBattleField[idx].gameObject.SetActive(true);
        this.idx = idx;
    }

    public garterexBattleField GetCurrent()
    {
        // Before any Switch call idx is 0, so this returns the first field's component.
        return AllBattleField[idx].GetComponent<garterexBattleField>();
    }
}
