/*
 * Spins the object each frame by Xr, Yr and Zr degrees per second.
 */
using UnityEngine;

public class SphereRotate : MonoBehaviour
{
    public float Xr;
    public float Yr;
    public float Zr;

	void Start () {
	
	}
	
	void Update () {
	    transform.Rotate(Time.deltaTime * Xr, Time.deltaTime * Yr, Time.deltaTime * Zr);
	}
}
