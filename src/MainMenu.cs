/*
 * Runs the main menu scene. Awake sets up localisation from the system language, loads the skin
 * and skybox, and creates the music manager if none exists. OnGUI draws a column of share buttons
 * and centred Campaign, Survival, Options and Quit buttons.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	private GUISkin skin;
	
	private enum OtherGamesAvailEnum
	{
		NotChecked,
		Available,
		NotAvailable
	}
	
	/// <summary>
	/// Static, so it keeps its value across scene loads; it starts as NotChecked, and
	/// IsOtherGamesAvailable is true only for Available.
	/// </summary>
	private static OtherGamesAvailEnum otherGamesAvail = OtherGamesAvailEnum.NotChecked;

    public static bool IsOtherGamesAvailable { get { return otherGamesAvail == OtherGamesAvailEnum.Available; } }

    private bool guiClose = false;
    /// <summary>
    /// Cleared by each scene-changing menu button so the menu is disabled while the next scene
    /// loads and cannot start a second load.
    /// </summary>
    private bool guiEnabled = true;

    private void Awake()
    {
		L.Init(Application.systemLanguage.ToString());
		skin = Resources.Load("Skin") as GUISkin;
		RenderSettings.skybox = Resources.Load("_Bundle/SkyboxBundle/Prefabs/skybox_5") as Material;

		// The music prefab is created only when no manager exists, so returning to the menu does
		// not add a second one.
		if(MusicManager.Instance == null)
            Instantiate(Resources.Load("_MusicBundle/musicPrefab"));
    }
	
	private void OnGUI()
	{
        if (DalriVex.Center.SGPromo.IsShowingBanner)
            return;

        if (guiClose) return;

		float bHeight = Screen.height * .1f;
		float bWidth = Screen.width * .3f;
		
		GUI.skin = skin;
		
		OptionsBehaviour.CheckFonts();
		
		// Social Buttons
		
		GUILayoutOption[] SocialButtonOptions = {GUILayout.Height(bHeight), GUILayout.Width(bHeight)};
		GUILayout.BeginArea (new Rect(bHeight * .3f, 0, bHeight, Screen.height));		
			
			GUILayout.FlexibleSpace();
			
			if (GUILayout.Button(string.Empty, "vkButton", SocialButtonOptions))
			{
				Application.OpenURL(Options.Instance.VkMainText());
			}
			
			GUILayout.Space(bHeight * 0.3f);			
			
			if (GUILayout.Button(string.Empty, "fbButton", SocialButtonOptions))
			{
				Application.OpenURL(Options.Instance.FacebookMainText());
			}
			
			GUILayout.Space(bHeight * 0.3f);
			
			if (GUILayout.Button(string.Empty, "twButton", SocialButtonOptions))
			{
				Application.OpenURL(Options.Instance.TwitterMainText());
			}
			
			GUILayout.FlexibleSpace();			
			
		GUILayout.EndArea();
		
		// Menu Buttons
		
		GUI.enabled = !PluginManagerClass.Instance.isWaitResult && guiEnabled;

		GUILayout.BeginArea(new Rect(Screen.width / 2f - bWidth / 2f, Screen.height * .46f, bWidth, Screen.height / 2f));

		if (GUICustom.Button(L._("campaign"), GUILayout.Height(bHeight))) 
		{
			Campaign();
		}	
			
		if (GUICustom.Button(L._("survival"), GUILayout.Height(bHeight))) 
		{
			Survival();
		}
			
		if (GUICustom.Button(L._("options"), GUILayout.Height(bHeight))) 
		{
			OptionsButton();
		}
			
		if (GUICustom.Button(L._("quit"), GUILayout.Height(bHeight))) 
		{
			Application.Quit();
		}
		
		GUILayout.EndArea();

		LoadSceneManager.DrawProgressbar();
	}
	
	private void Update()
	{
		// Escape quits from the main menu after a click sound.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			MusicManager.Instance.PlayClick();
			Application.Quit();
		}
	}
	
	private void Campaign() 
	{
		guiEnabled = false;
		LoadSceneManager.LoadScene("campaign");
	}
	
	private void OptionsButton() 
	{
		guiEnabled = false;
		LoadSceneManager.LoadScene("options");
	}	
	
	private void Survival() 
	{
		guiEnabled = false;
		LoadSceneManager.LoadScene ("ship_select");
	}
}
