/*
 * Loads XML string tables from Resources and serves lookups through the static L facade. L.Init
 * builds one Localization, which indexes every text asset under the locale path by lowercase name
 * and parses the chosen one into a key-to-text dictionary. L._ and L.T throw if they are called
 * before Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class L
{
	private static Localization instance;

    public static Localization Localization
    {
        get
        {
            return instance;
        }
    }

    public static void Init(string language)
    {
        instance = new Localization(language);
    }

    public static string _(string key, params object[] args)
    {
        if (instance == null)
        {
            throw new System.Exception("You must initialize Localization first by calling Init() method.");
        }
        // The looked-up string is used as the format pattern, so a missing key yields the #key#
        // marker with no placeholders filled.
        return string.Format(instance.GetString(key), args);
    }

    public static Texture T(string key)
    {
        if (instance == null)
        {
            throw new System.Exception("You must initialize Localization first by calling Init() method.");
        }
        // The localized value is used as a Resources path; if no asset is found there, this
        // returns null.
        return Resources.Load(instance.GetString(key), typeof(Texture)) as Texture;
    }
}

public class Localization
{
    public const string LOCALE_PATH = "Text/Locals";

	private Dictionary<string, string> localizationDict;
	private Dictionary<string, TextAsset> locales;
	private string language;

	public Localization(string language)
	{
		locales = LoadLocalizationList();
		LoadLocale(language);
	}

	public List<string> Locales
	{
		get
		{	
			List<string> result = new List<string>();
			foreach (var item in locales)
			{
				result.Add(item.Key);
			}
			return result;
		}
	}

	public string CurrentLanguage
	{
		get
		{
			return language;
		}
		set
		{
			// Setting this changes only the stored name; the loaded strings stay the same until
			// LoadLocale runs.
			language = value;
		}
	}

	private void LoadLocale(string language)
	{
		string defaultLanguage = "english";

		// An unknown language falls back to english, so an english asset must exist or the indexer
		// below throws.
		if (!locales.ContainsKey(language.ToLower()))
		{
            this.language = defaultLanguage;
		}
		else
		{
			this.language = language.ToLower();
		}
		localizationDict = LoadLocaleAsset(locales[this.language]);
	}

	public void SwitchToLocale(string language)
	{
		Debug.Log("Switching to locale " +  language);

		if (!locales.ContainsKey(language))
		{
			throw new System.Exception("Locale `" + language + "` does not exists");
		}
		LoadLocale(language);
	}

    private static Dictionary<string, TextAsset> LoadLocalizationList()
    {
        object[] locales = Resources.LoadAll(LOCALE_PATH, typeof(TextAsset));

        Dictionary<string, TextAsset> result = new Dictionary<string, TextAsset>();
        for (int i = 0; i < locales.Length; i++)
            result.Add(((TextAsset)locales[i]).name.ToLower(), (TextAsset)locales[i]);

        return result;
    }

    public string GetString(string key)
    {

        if (localizationDict.ContainsKey(key))
        {
            return localizationDict[key];
        }
        else
        {
            return "#" + key + "#";
        }
    }

	private static Dictionary<string, string> LoadLocaleAsset(TextAsset locale)
	{
		Dictionary<string, string> result = new Dictionary<string, string>();

		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		// With no resolver set, external resources referenced by the XML are not fetched.
		doc.XmlResolver = null;
		doc.LoadXml(locale.text);
		int counter = doc["Locale"].ChildNodes.Count;
		for (int i = 0; i < counter; i++)
		{
			var node = doc["Locale"].ChildNodes[i];
			if (node != null)
			{
                try
                {
	              // Each child element's name becomes the key and its text the value. A repeated
	              // name makes Add throw; the error is logged and the first value is kept.
	              result.Add(node.Name, node.InnerText); 
                }
                catch (System.Exception e)
				{
					Debug.LogError(string.Format("Error in LoadLocale line {0} - {1}", node.Name, e.Message));
				}
			}
		}
		return result;
	}
}
