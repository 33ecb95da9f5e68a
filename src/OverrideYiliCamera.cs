/*
 * Puts this object's CameraData in place of every same-named setting in a SmoothFollow, so the
 * array then shares that object.
 */
using UnityEngine;

/// <summary>
/// 车辆自己的相机设置，替换跟随相机中同名的设置
/// </summary>
public class OverrideYiliCamera : MonoBehaviour
{
    public CameraData data;

    public void OverrideTargetData(SmoothFollow follow)
    {
        for (int i = 0; i < follow.cameraDatas.Length; i++)
        {
            if (follow.cameraDatas[i].name == data.name)
                follow.cameraDatas[i] = data;
        }
    }
}
