/*
 * Sets the brightness of every lens flare under this object from its distance to the main camera,
 * and turns them off past 90 units.
 */
using UnityEngine;

public class EngineFlare : MonoBehaviour
{
    public float val = 0;
    public float dist;
    public LensFlare[] LensFlares;

    // Use this for initialization
    void Start()
    {
        LensFlares = gameObject.GetComponentsInChildren<LensFlare>();
    }

    // Update is called once per frame
    void Update()
    {
        dist = Vector3.Distance(transform.position, Camera.main.transform.position);

        if (dist > 90)
        {
            val = 0;
        }
        else
        {
            // Brightness is 2/dist held in 0.05..0.5. At dist 4 it is 0.5, at 20 it is 0.1, and
            // from 40 out to 90 it stays at 0.05.
            val = Mathf.Clamp(0.2f * (10 / dist), 0.05f, 0.5f);
        }
        foreach (var item in LensFlares)
        {
            item.brightness = val;
        }
    }
}
