using UnityEngine;
 
/// <summary>
/// Averages instantaneous frame rates over updateInterval seconds and publishes the result in the
/// static fpsRate.
/// </summary>
public class FPS : MonoBehaviour {
    public float updateInterval = 0.5f;
 
    private float accum;
    private int frames;
    private float timeleft;
	
	/// <summary>
	/// Stays at 1000 until the first interval completes.
	/// </summary>
	public static float fpsRate = 1000f;
 
    private void Start () {
        timeleft = updateInterval;
    }

    private void Update () {
        timeleft -= Time.deltaTime;
        // Scaled by timeScale, so a paused game (timeScale 0, and so a zero deltaTime) adds 0.
        accum += Time.deltaTime > 0 ? Time.timeScale/Time.deltaTime : 0;
        ++frames;
 
        if(timeleft <= 0.0f) {
            // Example: 30 frames sampled at 60 fps each give accum 1800, so fps is 1800 / 30 = 60.
            float fps = accum/frames;
			fpsRate = fps;
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
 
    private void OnGUI () {
    }
}
