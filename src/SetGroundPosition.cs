/*
 * Returns the first surface straight below on the given layers, lowered by offset, or the input
 * position when there is none; with a floor at y 0 and offset 0.1 the result is at y -0.1.
 */
using UnityEngine;

/// <summary>
/// 向下检测地面，返回地面上的位置（再下沉 offset）；没有地面时位置不变
/// </summary>
public class SetGroundPosition
{
    public static Vector3 GetGroundPosition(Vector3 position, float offset, int layerMask)
    {
        RaycastHit hit;
        if (Physics.Raycast(position, Vector3.down, out hit, float.PositiveInfinity, layerMask))
        {
            return hit.point - new Vector3(0, offset, 0);
        }
        return position;
    }
}
