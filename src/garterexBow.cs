/*
 * Poses a bow sprite rig from a single draw value and toggles its empowered visuals.
 * ExecuteInEditMode makes the pose update in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class garterexBow : MonoBehaviour
{
    [Range(0, 1)]
    public float Ratio01;

    public Transform Center;
    public Transform String0;
    public Transform String1;
    public Transform Bow;


    public Transform FakeArrow;

    public Transform[] AdvanceObjArr;

    public ParticleSystem UltFire;

    private bool _advance = false;
    
    void Start()
    {

    }

    void Update()
    {
        // Posing is skipped unless all five transforms are assigned. Each part moves from its rest
        // pose at Ratio01 0 to full draw at 1.
        if (String0 && String1 && Bow && Center && FakeArrow)
        {
            float c = Center.localPosition.x;
            // At Ratio01 0.5 the strings sit at 112.5 and -112.5 degrees.
            String0.localEulerAngles = Vector3.forward * Mathf.Lerp(90f, 135f, Ratio01);
            String1.localEulerAngles = Vector3.forward * Mathf.Lerp(-90f, -135f, Ratio01);

            String0.localScale = new Vector3(Mathf.Lerp(1f, 1.7f, Ratio01), Mathf.Lerp(1f, .5f, Ratio01), 1f);
            String1.localScale = new Vector3(Mathf.Lerp(1f, 1.7f, Ratio01), Mathf.Lerp(1f, .5f, Ratio01), 1f);

            String0.localPosition = new Vector3(Mathf.Lerp(c, c+.2f, Ratio01), String0.localPosition.y, String0.localPosition.z);
            String1.localPosition = new Vector3(Mathf.Lerp(c, c+.2f, Ratio01), String1.localPosition.y, String1.localPosition.z);

            Bow.localScale = new Vector3(Mathf.Lerp(.9f, 1.1f, Ratio01), Bow.localScale.y, Bow.localScale.z);


            // The fake arrow's x runs from the center x to -1.4, while its y scale grows from 0,
            // so it has zero height when undrawn.
            FakeArrow.localPosition = new Vector3(Mathf.Lerp(c, -1.4f, Ratio01), FakeArrow.localPosition.y, FakeArrow.localPosition.z);
            FakeArrow.localScale = new Vector3(FakeArrow.localScale.x, Mathf.Lerp(0, 1.5f, Ratio01), FakeArrow.localScale.z);

        }


        // UltFire is started or stopped only when its state differs from _advance, so later frames
        // do not restart it.
        if (_advance)
        {
            if (UltFire && UltFire.isStopped == true)
            {
                UltFire.Play();
            }
        }
        else
        {
            if (UltFire && UltFire.isPlaying == true)
            {
                UltFire.Stop();
            }
        }
    }

    /// <summary>
    /// Shows or hides AdvanceObjArr at once. The fire effect follows on the next Update.
    /// </summary>
    public void Advance(bool boolean)
    {
        foreach (var item in AdvanceObjArr)
        {
            item.gameObject.SetActive(boolean);
        }

        _advance = boolean;
    }
}
