/*
 * Holds references to a bus's two models and its first-person camera, with no behaviour of its
 * own.
 */
using UnityEngine;

/// <summary>
/// 巴士的车内、车外模型和第一人称相机
/// </summary>
public class BusObjects : MonoBehaviour
{
    public Camera firstcamer;//第一人称相机
    public GameObject outsideBusObject;//车外模型
    public GameObject insideBusObject;//车内模型
}
