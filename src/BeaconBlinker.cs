/*
 * Tints every lens flare under the object. It shows a red pulse after Blink, a green pulse after
 * BlinkGreen, and otherwise a steady warm colour. Brightness falls off with distance to the
 * camera.
 */
using UnityEngine;

public class BeaconBlinker : MonoBehaviour {

    public LensFlare[] halo;
    public float last_blink;
	public float last_blinkGreen;
	public Color color;

	void Start()
    {
        halo = transform.GetComponentsInChildren<LensFlare>();
	}

	void Update()
    {
        // Red wins when both pulses overlap. The fade is 1 minus the elapsed time modulo 1, so it
        // is 0.5 at 0.5 s and back to 0.8 at 1.2 s, before the 1.3 s window ends.
        if (Time.timeSinceLevelLoad - last_blink < 1.3f)
        {
		    float blink_fade = 1f - ((Time.timeSinceLevelLoad - last_blink) % 1f);
            color = new Color(blink_fade, 0, 0, 1);
        }
		else if (Time.timeSinceLevelLoad - last_blinkGreen < 1.3f)
		{
			float blink_fade = 1f - ((Time.timeSinceLevelLoad - last_blinkGreen) % 1f); 	
			color = new Color(0, blink_fade, 0, 1);
		}
		else 
		{
			color = new Color(1f,0.9f,0.5f,1f);
		}
        float dist = Vector3.Distance(transform.position, Camera.main.transform.position);
		foreach (LensFlare lens in halo) 
		{
			lens.color = color;
			// Brightness is inverse to distance, so 6 units gives 0.5.
			lens.brightness = 3/dist;
		}
    }

    public void Blink()
    {
        last_blink = Time.timeSinceLevelLoad;
    }

	public void BlinkGreen()
	{
		last_blinkGreen = Time.timeSinceLevelLoad;
	}
}
