/*
 * Wraps GUILayout.Button so a click also plays the menu click sound. Every overload ends in the
 * GUIContent overload, and the ones without a style use the current skin's button style.
 */
using UnityEngine;

public class GUICustom
{
	public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
	{
		bool result = GUILayout.Button(content, style, options);
		if (result)
		{
			MusicManager.Instance.PlayClick();
		}
		return result;
	}
	
	public static bool Button(string text, params GUILayoutOption[] options)
	{
		return Button(new GUIContent(text), GUI.skin.button, options);
	}
	
	public static bool Button(Texture2D texture, params GUILayoutOption[] options)
	{
		return Button(new GUIContent(texture), GUI.skin.button, options);
	}
	
	public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
	{
		return Button(new GUIContent(text), style, options);
	}
	
	public static bool Button(Texture2D texture, GUIStyle style, params GUILayoutOption[] options)
	{
		return Button(new GUIContent(texture), style, options);
	}
	
	/// <summary>
	/// Creates a new 1x1 texture on each call; Apply uploads the set pixel so it can be drawn.
	/// </summary>
	public static Texture2D GetFilledTexture(Color color)
	{
		Texture2D t = new Texture2D(1, 1);
		t.SetPixel(0, 0, color);
		t.Apply();
		return t;
	}
}
