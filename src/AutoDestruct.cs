using UnityEngine;

/// <summary>
/// Destroys its object once MaxTime seconds have passed since Start.
/// </summary>
public class AutoDestruct : MonoBehaviour
{
    private float time;

    public float MaxTime = 1;

    // Use this for initialization
    void Start()
    {
        // Timed from level load, so a new scene load restarts the clock.
        time = Time.timeSinceLevelLoad;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void FixedUpdate()
    {
        if (Time.timeSinceLevelLoad - time > MaxTime)
        {
            Destroy(gameObject);
        }

    }
}
