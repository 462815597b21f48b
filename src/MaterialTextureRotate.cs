/*
 * Scrolls one material's texture offset by fixed steps on each frame.
 */
using UnityEngine;

public class MaterialTextureRotate : MonoBehaviour
{
    public int MaterialNum;
    public string TextureName = "_MainTex";
    public float Xr;
    public float Yr;

    private float curX;
    private float curY;

	void Start () {
	}
	
	void Update ()
	{
	    curX += Xr;
	    curY += Yr;
	    // Wraps the offset back into range, so 1.05 becomes 0.05. Negative values are not wrapped.
	    if (curX > 1) curX -= 1;
	    if (curY > 1) curY -= 1;

	    renderer.materials[MaterialNum].SetTextureOffset(TextureName, new Vector2(curX, curY));
	}
}
