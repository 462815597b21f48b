/*
 * Shows and stretches a muzzle flare made of a "light" child and a "flash" child. Gun calls Flash
 * and FlareScale through SendMessage.
 */
using UnityEngine;

public class WeaponFlare : MonoBehaviour
{
    private Transform flash1;
    private Transform light_ray;

    private void Awake()
    {
        this.light_ray = transform.FindChild("light");
        this.flash1 = transform.FindChild("flash");
        // Both parts start hidden until the first Flash(true).
        this.light_ray.renderer.enabled = false;
        this.flash1.renderer.enabled = false;
    }

    public void Flash(bool active)
    {
        this.light_ray.renderer.enabled = active;
        this.flash1.renderer.enabled = active;
    }

    public void FlareScale(float length)
    {
        this.light_ray.localScale = new Vector3(light_ray.localScale.x, light_ray.localScale.y, length);
        // Length sets both the ray's z scale and the material's _size value; reading
        // renderer.material gives this renderer its own material copy.
        this.light_ray.renderer.material.SetFloat("_size", length);
    }
}
