/*
 * Starts an asynchronous scene load and draws a full-screen loading overlay with GUI calls while
 * it runs. LoadScene sets the shared loading flag. DrawProgressbar, called during GUI drawing,
 * shows the overlay until the operation reports done and then clears the flag. Textures load on
 * the first draw and stay in static fields.
 */
using UnityEngine;

public class LoadSceneManager
{
    private static bool loading = false;

    static Texture2D point;
    static Texture2D ProgressBox;
    static Texture2D ProgressRotation;
    static bool loaded;
    static Font[] Fonts = null;

    static AsyncOperation loadResult;
    public static void LoadScene(string name)
    {
        // A request made while a load is running is dropped, so only the first scene name counts.
        if (loading)
        {
            Debug.Log(loadResult.isDone);
            return;
        }
        loading = true;
        loadResult = Application.LoadLevelAsync(name);
    }
    public static void DrawProgressbar()
    {
        if (loading)
        {
            ForceShowProgressbar();

            // The flag clears only when a DrawProgressbar call sees the load done; until then
            // further LoadScene calls are ignored.
            if (loadResult.isDone)
            {
                loading = false;
            }
        }
    }

    public static void ForceShowProgressbar()
    {
        if (!loaded)
        {
            point = GetFilledTexture(new Color32(0, 0, 0, 200));
            ProgressBox = Resources.Load("Textures/loadscene/progressbar_fon", typeof(Texture2D)) as Texture2D;
            ProgressRotation = Resources.Load("Textures/loadscene/progressbar_progressbar", typeof(Texture2D)) as Texture2D;
            loaded = true;
        }

        GUI.enabled = true;
        // The ring spins 200 degrees per second of level time.
        float angle = Time.timeSinceLevelLoad * 200;
        // The square's side is 80% of screen height, for example 864 px on a 1080 px screen.
        float size = Screen.height * 0.8f;
        // The backdrop is drawn slightly oversized so the dim layer covers the screen edges.
        GUI.DrawTexture(new Rect(-10, -10, Screen.width + 20, Screen.height + 20), point);

        Vector2 pivot = new Vector2(Screen.width / 2f, Screen.height / 2f);
        // Only the ring is rotated; the old matrix is restored so the box and label draw upright.
        Matrix4x4 oldMatrix = GUI.matrix;
        GUIUtility.RotateAroundPivot(angle, pivot);
        GUI.DrawTexture(new Rect(Screen.width / 2f - size / 2, Screen.height / 2f - size / 2, size, size), ProgressRotation);
        GUI.matrix = oldMatrix;
        GUI.DrawTexture(new Rect(Screen.width / 2f - size / 2, Screen.height / 2f - size / 2, size, size), ProgressBox);

        float labelHeight = Screen.height * 0.04f;
        GUI.Label(new Rect(0, Screen.height * 0.5f - labelHeight * 0.5f, Screen.width, labelHeight), L._("loading"), "H1.Center");
    }

    private static Texture2D GetFilledTexture(Color color)
    {
        Texture2D tex = new Texture2D(1, 1);
        tex.SetPixel(0, 0, color);
        tex.Apply();
        return tex;
    }
}
