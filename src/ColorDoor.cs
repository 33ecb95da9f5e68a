/*
 * Loops the renderer's own material color through half-bright red, green and yellow, 0.3 seconds
 * each, restarting forever with linear easing.
 */
using DG.Tweening;
using UnityEngine;

public class ColorDoor : MonoBehaviour {

    private Material mat;
	void Start () {
        mat = GetComponent<Renderer>().material;
        Sequence temp = DOTween.Sequence();
        temp.Append(mat.DOColor(Color.red * 0.5f, 0.3f));
        temp.Append(mat.DOColor(Color.green * 0.5f, 0.3f));
        temp.Append(mat.DOColor(Color.yellow * 0.5f, 0.3f));
        temp.SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
        
    }
	
}
