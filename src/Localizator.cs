/*
 * Lazily created singleton that loads one localization table from cached config text, translates
 * keys, and rewrites UI Text components whose content starts with the macro marker. The first
 * access to Instance reads and parses the file, and a missing or unparsable file is only logged.
 * LeakWatcher is notified on construction and on finalization.
 */
using Config;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Localizator
{
    private const string FILE_PATH = "en-us";
    private static Localizator s_instance;

    public static readonly string MACROS_START = "$";

    private ConfigHandler m_config;

    public static Localizator Instance { get { return s_instance ?? (s_instance = new Localizator()); } }

    private Localizator()
    {
        LeakWatcher.Instance.Ctor(this);
        m_config = new ConfigHandler(false, false);
        var text = ConfigsCache.Instance.GetFileText(FILE_PATH, false);
        if (text != null)
        {
            bool success = m_config.LoadFromString(text);
            if (!success)
            {
                Sellevo.Core.Logger.LogErrorFormat("Localization file '{0}' is broken! Check xml syntax and duplicate keys", FILE_PATH);
            }
        }
        else
        {
            Sellevo.Core.Logger.LogErrorFormat("Localization file '{0}' not found!", FILE_PATH);
        }
    }
    ~Localizator() { LeakWatcher.Instance.Dtor(this); }

    public string Get(string key)
    {
        // A leading "$" is stripped before lookup, so "$menu.play" and "menu.play" hit the same
        // entry; a missing key yields the empty-string default and a warning.
        var text = m_config.Data.GetValue<string>(key.StartsWith(MACROS_START)?key.Remove(0,1):key,string.Empty);
        if (string.IsNullOrEmpty(text))
        {
            Sellevo.Core.Logger.LogWarningFormat("Translation not found for key: '{0}'", key);
        }
        else
        {
            // Drops carriage returns and turns each two-character backslash-n sequence from the
            // file into a real newline.
            text = text.Replace("\r", string.Empty).Replace("\\n", "\n");
        }
        return text;
    }

    public void LocalizeGameObject(GameObject target, bool recursive = true)
    {
        // With recursive set, GetComponentsInChildren also returns the target's own Text
        // components, so those appear twice in the list; on the second pass they are already
        // translated and no longer start with "$", unless the translation itself does.
        var texts = target.GetComponents<Text>().ToList();
        if (recursive)
        {
            var subTexts = target.GetComponentsInChildren<Text>().ToList();
            texts.AddRange(subTexts);
        }
        foreach (var text in texts)
        {
            // Only texts that begin with "$" are treated as keys, and a missing translation
            // replaces the text with an empty string.
            if(text.text.StartsWith(MACROS_START))
            text.text = Instance.Get(text.text);
        }
    }
}
