/*
 * Each LateUpdate places the camera by the setting named nowCamera, behind the target along its
 * forward axis and above it, then turns the camera toward the target. With no target or no setting
 * of that name, the camera stays where it is.
 */
using UnityEngine;

/// <summary>
/// 相机设置：离目标的距离和高度
/// </summary>
[System.Serializable]
public class CameraData
{
    public string name;
    public float distance;
    public float height;
}

/// <summary>
/// 跟随相机：按当前相机设置从目标后方跟随
/// </summary>
public class SmoothFollow : MonoBehaviour
{
    public Transform target;
    public CameraData[] cameraDatas;//所有相机设置
    public string nowCamera = "Camera1";//当前相机设置的名字

    public void ChangeCameraByName(string name)
    {
        nowCamera = name;
    }

    void LateUpdate()
    {
        CameraData data = System.Array.Find(cameraDatas, c => c.name == nowCamera);
        if (!target || data == null)
            return;
        // For a target at the origin facing +z, Camera1 (distance 6, height 3) puts the camera at
        // (0, 3, -6).
        transform.position = target.position - target.forward * data.distance + Vector3.up * data.height;
        transform.LookAt(target);
    }
}
