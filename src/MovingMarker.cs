/*
 * Draws an editor gizmo at the object's position, also in edit mode, whose color and size show the
 * marker type.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MovingMarker : MonoBehaviour 
{
    public enum MarkerType
    {
        Point = 0,
        BombDeploy = 1,
        MobSpawn = 2
    }

    public MarkerType type;

    void Start ()
    {
	    
	}

    void FixedUpdate()
    {
    }

    void OnDrawGizmos()
    {
        // Spawn markers are wire spheres of radius 10, and values outside the enum fall through to
        // the white sphere.
        if (type == MarkerType.Point)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(transform.position, 0.5f);
        }
        else if (type == MarkerType.MobSpawn)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, 10f);
        }
        else if (type == MarkerType.BombDeploy)
        {
            Gizmos.color = Color.gray;
            Gizmos.DrawSphere(transform.position, 1f);
        }
        else
        {
            Gizmos.color = Color.white;
            Gizmos.DrawSphere(transform.position, 0.5f);
        }
    }
}
