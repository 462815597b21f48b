/*
 * Recolours cloud particle systems for a chosen sky. Each palette entry pairs one colour for this
 * object's own particle system with one colour for its children.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudsPainter : MonoBehaviour
{
    /// <summary>
    /// There are ten two-colour pairs, so valid sky indexes run from 0 to 9.
    /// </summary>
    List<Color[]> colors;
    void Awake()
    {
        colors = new List<Color[]>();
        colors.Add( new Color[] { new Color32(0,158,200,255), new Color32(54,59,169,255) } );
        colors.Add( new Color[] { new Color32(111,63,137,255), new Color32(36,92,171,255) } );
		colors.Add( new Color[] { new Color32(88,255,184,255), new Color32(0,70,183,255) } );
		colors.Add( new Color[] { new Color32(0,148,255,255), new Color32(166,90,154,128) } );
		colors.Add( new Color[] { new Color32(255,0,0,175), new Color32(144,70,231,255) } );
		colors.Add( new Color[] { new Color32(0,255,255,175), new Color32(71,70,231,175) } );
		colors.Add( new Color[] { new Color32(27,138,163,255), new Color32(188,189,8,147) } );
		colors.Add( new Color[] { new Color32(168,77,42,255), new Color32(164,79,123,147) } );
		colors.Add( new Color[] { new Color32(168,152,42,255), new Color32(154,58,0,147) } );
        colors.Add( new Color[] { new Color32(0,155,213,255), new Color32(0,64,154,147) } );
    }

    void Update()
    {
    }

    void SetSkyboxIndex(int skyIndex)
    {
        // An out-of-range index is logged and changes nothing.
        if (skyIndex < 0 || skyIndex >= colors.Count)
        {
            Debug.LogError("CloudsPainter. Wrong Skybox index: " + skyIndex);
            return;
        }
        ParticleSystem[] clouds = gameObject.GetComponentsInChildren<ParticleSystem>();

        foreach (var item in clouds)
        {
           item.startColor = colors[skyIndex][1];
        }
        // GetComponentsInChildren also returns this object's own system, so the loop first gives
        // it the child colour. This line must run after the loop to give it the first colour.
        transform.particleSystem.startColor = colors[skyIndex][0];
    }
}
