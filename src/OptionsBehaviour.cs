/*
 * Draws the options screen with immediate-mode GUI. Update sizes the buttons from the screen each
 * frame and handles Escape. OnGUI draws either the options page or the language list, chosen by
 * show_locales_page. Leaving saves Options and loads the main scene, and the static CheckFonts
 * rescales the shared skin's fonts for other screens too.
 */
using System;
using UnityEngine;

public class OptionsBehaviour : MonoBehaviour
{

    GUILayoutOption[] buttonOpts;
    private bool show_locales_page;
    float button_height;
    float button_width;
    private GUISkin skin;

    void Awake()
    {
        skin = Resources.Load("Skin") as GUISkin;
    }

    private void Update()
    {
        button_height = Screen.height * 0.1f;
        button_width = Screen.width * 0.4f;

        buttonOpts = new[] {
            GUILayout.Height(button_height),
        GUILayout.Width(button_width)
        };

        // Escape steps back one page: from the language list to the options page, or else out of
        // the screen with a save.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MusicManager.Instance.PlayClick();
            if (show_locales_page)
                show_locales_page = false;
            else
                SaveAndBack();
        }
    }
    /// <summary>
    /// Uppercases only the first character, so english becomes English; null or empty input gives
    /// an empty string.
    /// </summary>
    private static String Capitalize(string s)
    {
        if (String.IsNullOrEmpty(s))
            return String.Empty;
        return Char.ToUpper(s[0]) + s.Substring(1);
    }
    void SaveAndBack()
    {
        Options.Instance.Save();
        Application.LoadLevel("main");
    }

    void ShowOptions()
    {
        if (GUICustom.Button(L._("language") + ": " + Options.Instance.Language, buttonOpts))
        {
            show_locales_page = true;
        }
        // Toggles drawn in the button style write their state straight back into Options on every
        // GUI pass. Nothing is persisted until SaveAndBack.
        Options.Instance.Effects = GUILayout.Toggle(Options.Instance.Effects, L._("seffects"), GUI.skin.button, buttonOpts);
        Options.Instance.Music = GUILayout.Toggle(Options.Instance.Music, L._("music"), GUI.skin.button, buttonOpts);
        Options.Instance.MenuButton = GUILayout.Toggle(Options.Instance.MenuButton, L._("menu_button"), GUI.skin.button, buttonOpts);
        GUILayout.Space(10f);

        if (MainMenu.IsOtherGamesAvailable && GUILayout.Button(L._("more_games"), GUI.skin.button, buttonOpts))
        {
            Application.LoadLevel("GameBrowser");
        }

        GUILayout.Space(10f);
        if (GUICustom.Button(L._("back"), buttonOpts))
        {
            SaveAndBack();
        }
    }
    void ShowLocales()
    {
        foreach (string lang in Options.Instance.Locales)
        {
            if (GUICustom.Button(Capitalize(lang), buttonOpts))
            {
                // The locale is stored capitalized and L is reinitialised at once, so labels
                // switch on the next GUI pass.
                Options.Instance.Language = Capitalize(lang);
                L.Init(Options.Instance.Language);
                show_locales_page = false;
            }
        }
        GUILayout.Space(10f);
        if (GUICustom.Button(L._("back"), buttonOpts))
        {
            show_locales_page = false;
        }

    }
    void OnGUI()
    {

        GUI.skin = skin;
        CheckFonts();
        // This is a column one button wide, centred horizontally. The flexible spaces above and
        // below centre the buttons vertically.
        GUILayout.BeginArea(new Rect(Screen.width / 2 - button_width / 2, 0, button_width, Screen.height));

        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();

        if (show_locales_page)
        {
            ShowLocales();
        }
        else
        {
            ShowOptions();
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    public static void CheckFonts()
    {
        // Integer division: a 1080-pixel-high screen gives 36, so H2 styles get 38 and H1 styles
        // get 42. A name containing H2 is matched before H1, and every other custom style gets the
        // base size.
        var fontSize = Screen.height / 30;
        GUI.skin.label.fontSize = fontSize;
        GUI.skin.box.fontSize = fontSize;
        GUI.skin.button.fontSize = fontSize;

        foreach (var style in GUI.skin.customStyles)
        {
            if (style.name.Contains("H2"))
                style.fontSize = fontSize + 2;
            else if (style.name.Contains("H1"))
                style.fontSize = fontSize + 6;
            else
                style.fontSize = fontSize;
        }

    }


    static Font[] fonts;
}
