/*
 * Drives a two-value radial shader. The primary value jumps to each new value, while the secondary
 * value eases toward it.
 */
using UnityEngine;

public class RadialProgress : MonoBehaviour
{
    float secondValue;
    float firstValue;
    Camera cameraGUI;

    void Awake()
    {
        firstValue = 1;
        secondValue = 1;
        cameraGUI = GameObject.Find("CameraGUI").camera;
    }

    void Update()
    {
        // With a 0.02 s frame the factor is 0.06, so a secondary value of 1 easing toward 0
        // reaches 0.94.
        secondValue = Mathf.Lerp(secondValue, firstValue, Time.deltaTime * 3);
        renderer.material.SetFloat("_primary_float", firstValue);
        renderer.material.SetFloat("_secondary_float", secondValue);
    }

    public void SetNewValue(float val)
    {
        firstValue = val;
    }
}
