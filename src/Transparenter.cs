/*
 * Fades a grey material with camera distance: alpha is 0.5 at 2 units or closer, 0.25 at 3 units,
 * and 0 from 4 units.
 */
using UnityEngine;

public class Transparenter : MonoBehaviour
{

	void Start()
    {
	
	}

    void Update()
    {
        float alphaSetup = 2f - Mathf.Clamp(Vector3.Distance(Camera.main.transform.position, transform.position), 2, 4) / 2;
        renderer.material.color = new Color(0.2f, 0.2f, 0.2f, alphaSetup/2);
    }
}
