/*
 * Picks a language code from the device's system language, loads the matching text asset from
 * Resources, and parses it into a key-to-text dictionary that LocalizedString reads. Awake does
 * the setup in a fixed order: it chooses the code, falls back to "en-US" if that is empty, loads
 * the asset, then builds the dictionary. Lookups only give translations after Awake has run. The
 * first instance survives scene loads and fills LanguageArray with the supported codes, and
 * Instance() finds a live controller or creates one.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationController : MonoBehaviour
{
    public List<string> LanguageArray;
    public string SelectedLanguage;
    public TextAsset MasterTextFile;
    public Dictionary<string,string> textDictionary;
    string defaultLanguage = "en-US";
    static LocalizationController instance = null;
	void Awake()
    {
        if ( instance == null )
        {
            instance = this;
            DontDestroyOnLoad(transform.gameObject);
            LanguageArray = new List<string>();
            LanguageArray.Add("fr");
            LanguageArray.Add("it");
            LanguageArray.Add("de");
            LanguageArray.Add("es-ES");
            LanguageArray.Add("es_419");
            LanguageArray.Add("pt-BR");
            LanguageArray.Add("en-US");
            LanguageArray.Add("zh-S");
            LanguageArray.Add("zh-T");
            LanguageArray.Add("ja");
            LanguageArray.Add("ko");
        }
        // The enum name, such as "Chinese", goes in, and the mapping below returns a short code
        // such as "zh-S".
        SelectedLanguage = LanguageUsingPreferredLanguage(Application.systemLanguage.ToString());
        Debug.Log("LANGUAGE: "+ Application.systemLanguage.ToString() + " " + PlayerPrefs.GetString("YourLanguageKey") + " " + PlayerPrefs.GetString("YourLanguageKeyRegion"));
        if(SelectedLanguage == null || SelectedLanguage == string.Empty)
        {
            Debug.Log("Default Language");
            SelectedLanguage = defaultLanguage;
        }
        // The code is appended straight to the base name, so on a Japanese device the path is
        // "Txt/" plus the base name plus "ja". If no asset is found, MasterTextFile stays null and
        // LocalizedString returns keys unchanged.
        MasterTextFile = Resources.Load("Txt/" + LocalizationConstants.masterTextFileName + SelectedLanguage) as TextAsset;
        CreateTextDictionary();
    }


    public static LocalizationController Instance()
    {
        // Every call reassigns the static field from whatever controller is in the scene. A new
        // one is created only if none exists, and its Awake runs during AddComponent, so it is
        // already loaded when returned.
        instance = FindObjectOfType(typeof(LocalizationController)) as LocalizationController;
        if (instance == null)
        {
            instance = new GameObject("LocalizationController").AddComponent<LocalizationController>();
        }
        return instance;
    }

    void CreateTextDictionary()
    {
        ByteReader reader = new ByteReader(MasterTextFile);
        textDictionary = reader.ReadDictionary();

        if (textDictionary != null)
        {
            Debug.Log("Dictionary exists");
        }
        else
        {
            Debug.Log("Dictionary is blank");
        }
    }


    // Check for languages we know we need specific language/regions for, and pick those, otherwise return default language
    string LanguageUsingPreferredLanguage(string LanguageKey)
    {
        // Every branch reads Application.systemLanguage directly and compares its enum name as
        // text.
        if (Application.systemLanguage.ToString() == "Spanish")
        {
            return "es-ES";

        }
        else if (Application.systemLanguage.ToString() == "Portuguese")
        {
            return "pt-BR";

        }
        else if (Application.systemLanguage.ToString() == "French")
        {
            return "fr";

        }
        else if (Application.systemLanguage.ToString() == "German")
        {
            return "de";

        }
        else if (Application.systemLanguage.ToString() == "Italian")
        {
            return "it";

        }
        else if (Application.systemLanguage.ToString() == "Korean")
        {
            return "ko";

        }
        else if (Application.systemLanguage.ToString() == "Japanese")
        {
            return "ja";

        }
        else if (Application.systemLanguage.ToString() == "Chinese")
        {
            // A preference such as "zh-Hant" gives "zh-T". Anything else, including an empty
            // preference, gives "zh-S".
            if (PlayerPrefs.GetString("YourLanguageKey").Contains("Hant"))
            {
                return "zh-T";
            }
            else
            {
                return "zh-S";
            }
        }
        else
        {
            // Every other system language, English included, maps to "en-US".
            return defaultLanguage;
        }
    }

	public string LocalizedFilePath( string baseFileName, string baseDirectory)
    {
        // This uses the enum name, not the chosen code: baseDirectory "Audio" and baseFileName
        // "intro" on a French device give "Audio/French/intro_French".
        return baseDirectory + "/" + Application.systemLanguage.ToString() + "/" + baseFileName + "_" + Application.systemLanguage.ToString();
    }

	public string LocalizedString(string textToLocalize)
	{
        
       
		string outputString = string.Empty;
        // With no asset loaded, each key is returned as given, so the UI shows the raw key text.
        if (MasterTextFile == null)
        {
            return textToLocalize;
        }
        if ( textDictionary.TryGetValue (textToLocalize, out outputString)) 
		{
			return outputString;	
		}
		else 
		{
            // Unknown keys are logged as errors but still returned unchanged.
            Debug.LogError("Localization key not found: '" + textToLocalize + "'");
            return textToLocalize;
		}

    }
}
