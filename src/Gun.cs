/*
 * Poses a turret model. Yaw turns the gun object, pitch turns its "barrel" child, and a "flare"
 * child under the barrel is told by message to flash while shooting and to stretch to a length.
 * GunPlaceholder sets shooting and calls FlareScale and SetNewRotation whenever it aims.
 */
using UnityEngine;

public class Gun : MonoBehaviour
{
    private Transform barrel;
    private Transform flare;
    /// <summary>
    /// Starts at -1 so that the first FlareScale call with any other length is passed on.
    /// </summary>
    private float scale = -1;

    private bool flareon;

    public bool dont_rotate;

    public bool shooting;

    private void Awake()
    {
        barrel = transform.FindChild("barrel");
        if (barrel == null)
        {
            Debug.LogError(string.Format("On gun type {0} no BARREL", transform.name));
        }

        flare = barrel.Find("flare");
        if (flare == null)
        {
            Debug.LogError(string.Format("On gun type {0} no FLARE", transform.name));
        }
    }

    private void Update()
    {
        // Flash is sent only when shooting changes, not every frame.
        if (shooting != flareon)
        {
            flare.SendMessage("Flash", shooting, SendMessageOptions.DontRequireReceiver);
            flareon = shooting;
        }
    }
    public void FlareScale(float length)
    {
        // Repeating the last length sends nothing, and a gun with dont_rotate never passes a scale
        // on.
        if (dont_rotate || length == scale)
        {
            return;
        }
        flare.SendMessage("FlareScale", length, SendMessageOptions.DontRequireReceiver);
        scale = length;
    }
    public void SetNewRotation(Vector3 euler)
    {
        if (dont_rotate)
        {
            return;
        }
        // Yaw goes only on this object and pitch only on the barrel, so the barrel's pitch axis
        // turns with the yaw.
        transform.localRotation = Quaternion.Euler(new Vector3(0, euler.y, 0));
        barrel.transform.localRotation = Quaternion.Euler(new Vector3(euler.x, 0, 0));
    }
}
