// Stand-ins for the CnControls on-screen controls and the RCC car physics packages: the state that
// the scripts set; no input and no physics.
using UnityEngine;

namespace CnControls
{
    public class DpadAxis : MonoBehaviour
    {
        public string AxisName;
        public int pointerId = -1;//按住该轴的触点，-1 为无

        public void ResetButton()
        {
            pointerId = -1;
            Debug.Log("DpadAxis " + AxisName + " reset");
        }

        public void TryRelease(int id)
        {
            if (pointerId == id)
                ResetButton();
        }
    }
}

public class RCCCarControllerV2 : MonoBehaviour
{
    public bool canControl = true;
    public float handbrakeInput;
    public bool engineRunning = true;

    public void KillOrStartEngine()
    {
        engineRunning = !engineRunning;
        Debug.Log(name + " engine " + (engineRunning ? "running" : "off"));
    }
}
