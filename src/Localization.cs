/*
 * Holds one language's key-to-text table, loaded from a text resource, and serves lookups to the
 * UI. The chosen language is kept in PlayerPrefs. On first creation it is restored if supported,
 * otherwise picked from the system language. SetLanguage reloads the table and raises
 * onChangeLanguage so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    public static event Action<SystemLanguage> onChangeLanguage;

    private static Localization instance;

    private List<SystemLanguage> languages = new List<SystemLanguage>()
    {
        SystemLanguage.Korean,
        SystemLanguage.English
    };

    private SystemLanguage defaultLanguage = SystemLanguage.English;

    private Dictionary<string, string> localizedText = new Dictionary<string, string>();

    public static Localization Instance
    {
        get
        {
            // AddComponent runs Awake straight away, which assigns instance, so the getter returns
            // the new object.
            if (instance == null)
            {
                var go = new GameObject("LocalizationManager");
                go.AddComponent<Localization>();
            }
            return instance;
        }
    }

    public SystemLanguage Language
    {
        get
        {
            // Unknown is returned when nothing is saved; it is not in languages, so Awake then
            // falls back to the system or default language.
            return (SystemLanguage)PlayerPrefs.GetInt("language", (int)SystemLanguage.Unknown);
        }
        private set
        {
            // SetInt only stages the value; nothing here writes it to disk.
            PlayerPrefs.SetInt("language", (int)value);
        }
    }

    public SystemLanguage[] Languages { get { return languages.ToArray(); } }

    public SystemLanguage DefaultLanguage { get { return defaultLanguage; } }

    private void Awake()
    {
        // A second copy finds instance already set and does nothing further.
        if (instance == null)
        {
            instance = this;

            DontDestroyOnLoad(gameObject);

            if (languages.Contains(Language))
            {
                LoadLocalizedText(Language);
            }
            else
            {
                if (Application.systemLanguage == SystemLanguage.Korean)
                {
                    SetLanguage(SystemLanguage.Korean);
                }
                else
                {
                    SetLanguage(defaultLanguage);
                }
            }
        }
    }

    public void SetLanguage(SystemLanguage value)
    {
        if (!languages.Contains(value))
        {
            Debug.LogError("Does not scontain language " + value);
            return;
        }

        Language = value;

        LoadLocalizedText(Language);

        if (onChangeLanguage != null)
        {
            onChangeLanguage(Language);
        }
    }

    private void LoadLocalizedText(SystemLanguage language)
    {
        LoadLocalizedText("Localization/" + language);
    }

    /// <summary>
    /// Each line is split on " ~ " into key and value. Lines without that separator are skipped,
    /// pieces after the second are dropped, and a literal backslash-n in the value becomes a
    /// newline. A repeated key makes Dictionary.Add throw. Example: "greet ~ Hi\nthere" gives key
    /// greet with a two-line value.
    /// </summary>
    private void LoadLocalizedText(string fileName)
    {
        // The old table is replaced before loading, so a missing file leaves lookups empty and Get
        // returns keys as they are.
        localizedText = new Dictionary<string, string>();

        TextAsset data = Resources.Load<TextAsset>(fileName);

        if (data != null)
        {
            string[] lines = data.text.Split('\n');

            for (int index = 0; index < lines.Length; index += 1)
            {
                string[] row = lines[index].Split(new string[] { " ~ " }, StringSplitOptions.None);

                if (row.Length > 1)
                {
                    localizedText.Add(row[0], row[1].Replace("\\n", "\n"));
                }
            }

            Debug.Log("Data loaded, dictionary contains: " + localizedText.Count + " entries");
        }
        else
        {
            Debug.LogError("Cannot find file! " + fileName);
        }
    }

    public string Get(string key)
    {
        // A missing key returns the key itself, so untranslated text shows its key instead of
        // failing.
        if (!localizedText.ContainsKey(key))
        {
            return key;
        }
        
        return localizedText[key];
    }

    /// <summary>
    /// The localized value is used as a Resources path; null comes back when the key is missing.
    /// </summary>
    public Sprite GetSprite(string key)
    {
        if (!localizedText.ContainsKey(key))
        {
            return null;
        }

        return Resources.Load<Sprite>(Get(key));
    }

	public Texture GetTexture(string key)
	{
		if (!localizedText.ContainsKey(key))
		{
			return null;
		}

		return Resources.Load<Texture>(Get(key));
	}
}
