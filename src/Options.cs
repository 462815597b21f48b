/*
 * Holds the player's sound, music, menu-button and language settings in a lazily created singleton
 * backed by PlayerPrefsFile. It also builds share URLs for three social services from localized
 * text, the game link and a numbered image link. Settings load on first access to Instance and are
 * written only when Save is called.
 */
using UnityEngine;

public class Options
{
    private static Options inst;
    /// <summary>
    /// The first access creates the instance and loads stored settings, so fields are never read
    /// before loading.
    /// </summary>
    public static Options Instance
    {
        get 
        {
            if(inst == null)
            {
                inst = new Options();
                inst.LoadSettings();
            }
            return inst;
        }
    }	
	
	public bool Music;
	public bool Effects;
	public bool MenuButton;
	public string Language;
	
	public string[] Locales;
	
	private void LoadSettings()
	{
        // Defaults: language English, effects and music on, menu button off. Booleans are stored
        // as 1 or 0, and any other stored number reads as false.
        Language = PlayerPrefsFile.GetString("lang", "English");
        Effects = PlayerPrefsFile.GetInt("sounds", 1) == 1;
        Music = PlayerPrefsFile.GetInt("music", 1) == 1;
        MenuButton = PlayerPrefsFile.GetInt("menu_button", 0) == 1;
        
		Locales = L.Localization.Locales.ToArray();
	}
	
	/// <summary>
	/// Writes all four settings and flushes the file; the pause window calls this when it closes.
	/// </summary>
	public void Save()
	{
        PlayerPrefsFile.SetString("lang", Language);
        PlayerPrefsFile.SetInt("sounds", Effects ? 1 : 0);
        PlayerPrefsFile.SetInt("music", Music ? 1 : 0);
        PlayerPrefsFile.SetInt("menu_button", MenuButton ? 1 : 0);

		PlayerPrefsFile.Save();
	}
	
	public string FacebookMainText ()
    {
        return GetFacebookText(MainText, ImageLink(0));
    }
	
	public string TwitterMainText ()
    {
        return GetTwitterText(MainText, ImageLink(0));
    }
	
	public string VkMainText ()
    {
        return GetVkText(MainText, ImageLink(0));
    }
	
	/// <summary>
	/// Win shares fill the localized win_share text with the mission name; survival shares fill
	/// survival_share with the score.
	/// </summary>
	public string WinTextVk (string message, int imageId)
	{
        return GetVkText(L._("win_share", message), ImageLink(imageId));
    }
	
	public string WinTextFacebook (string message, int imageId)
	{
        return GetFacebookText(L._("win_share", message), ImageLink(imageId));
    }
	
	public string WinTextTwitter (string message, int imageId)
	{
        return GetTwitterText(L._("win_share", message), ImageLink(imageId));
    }
	
	public string SurvivalTextVk (int score, int imageId)
	{
        return GetVkText(L._("survival_share", score), ImageLink(imageId));
    }
	
	public string SurvivalTextFacebook (int score, int imageId)
	{
        return GetFacebookText(L._("survival_share", score), ImageLink(imageId));
    }
	
	public string SurvivalTextTwitter (int score, int imageId)
	{
        return GetTwitterText(L._("survival_share", score), ImageLink(imageId));
    }
	
	string GetFacebookText (string messageText, string imgLink)
    {
        // Builds a feed dialog URL from the game link, the message and the image link, each
        // URL-escaped.
        var fbDialogUrl = string.Format(
        	"https://m.facebook.com/dialog/feed?app_id=YOUR_FACEBOOK_APP_ID&link={0}&redirect_uri={0}&description={2}&picture={3}",
              WWW.EscapeURL(GameLink),
              WWW.EscapeURL("Star-Draft: Space Control"),
              WWW.EscapeURL(messageText),
        	  WWW.EscapeURL(imgLink)
            );
        
        return fbDialogUrl;
    }
	
	string GetVkText (string messageText, string imgLink)
    {
        var vkUrl = "http://vk.com/share.php?url=";
		vkUrl += WWW.EscapeURL(GameLink);
        vkUrl += "&title=" + WWW.EscapeURL("Star-Draft: Space Control");
		vkUrl += "&image=" + WWW.EscapeURL(imgLink);
		vkUrl += "&description=" + WWW.EscapeURL(messageText);
        
        return vkUrl;
    }
	
	string GetTwitterText (string messageText, string imgLink)
    {
        var twitterUrl = "https://twitter.com/intent/tweet?text=";
		twitterUrl += messageText;
		twitterUrl += "&url=" + GameLink;
        
        return twitterUrl;
    }
	
	/// <summary>
	/// The image id becomes the file name, e.g. 0 gives 0.png.
	/// </summary>
	string ImageLink (int imageId)
	{
        return string.Format("http://game-site.example/img/{0}.png", imageId);
    }
	
	string GameLink
	{
		get 
        {
        	return "http://game-site.example/";
        }
	}
	
	string MainText
	{
		get 
        {
        	return "Stand at the controls of battle spaceship and rescue mankind from destruction!";
        }
	}
}
