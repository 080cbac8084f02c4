/*
 * Turns a stream of aim directions into a rotation direction of -1, 0 or 1, based on the signed
 * angle from a start vector. The sign flips only when the aim crosses the start direction within
 * 90 degrees on either side, so swinging through the opposite side keeps the previous direction.
 */
using UnityEngine;

public class WeaponRotateDirCalculator
{
    private Vector2 lastAimDir;
    private float lastAngle;

    private int dir;

    public int Update(Vector3 start, Vector2 curAimDir)
    {
        int res = dir;
        float sizeCurAimDir = curAimDir.magnitude;
        float sizeLastAimDir = lastAimDir.magnitude;
        if(sizeCurAimDir >= 0.5f)
        {
            float curAngle = Vector2.SignedAngle(start, curAimDir);
            if(sizeLastAimDir >= 0.5f)
            {
                // Example: last -10°, now 15° gives 1; last 170°, now -170° also has opposite
                // signs but fails both ranges, so the stored direction stays.
                if(curAngle * lastAngle < 0) //可能切换方向
                {
                    if( (curAngle > 0 && curAngle < 90 && lastAngle <= 0 && lastAngle > -90) ||
                        (lastAngle > 0 && lastAngle < 90 && curAngle <= 0 && curAngle > -90) )
                        res = (int) Mathf.Sign(curAngle);
                }
                else if(!(curAngle * lastAngle > 0)) //两次夹角中还有一个是0
                {
                    if(Mathf.Approximately(curAngle * lastAngle, 0))
                        res = (int) Mathf.Sign(curAngle);
                }
            }
            else
            {
                res = (int)Mathf.Sign(curAngle); //之前是中立 直接判断方向
            }
            lastAngle = curAngle;
        }
        else
        {
            res = 0;
        }

        lastAimDir = curAimDir;
        dir = res;
        return res;
    }

    public void Reset()
    {
        lastAimDir = Vector2.zero;
    }
}
