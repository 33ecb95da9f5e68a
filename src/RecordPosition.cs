/*
 * Keeps one world position and rotation, taken from a transform or from another record, and can
 * later put them back onto a transform as a checkpoint. A record that was never copied keeps the
 * identity rotation, so restoring it turns the target to face world forward.
 */
using UnityEngine;

/// <summary>
/// 记录的位置和旋转（检查点）
/// </summary>
public class RecordPosition : MonoBehaviour
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;

    //记录物体当前位置
    public void CopyToPos(Transform target)
    {
        position = target.position;
        rotation = target.rotation;
    }

    public void CopyInfo(RecordPosition record)
    {
        position = record.position;
        rotation = record.rotation;
    }

    //把物体放回记录的位置
    public void SetToPos(Transform target)
    {
        target.position = position;
        target.rotation = rotation;
    }
}
