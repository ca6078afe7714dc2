using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the JSON locale config as a text asset.
/// </summary>
public class LocaleConfigContainer : MonoBehaviour
{
    public TextAsset configAsset;

    /// <summary>
    /// Parses configAsset to <see cref="LocaleObject"/>
    /// </summary>
    /// <returns></returns>
    public List<LocaleObject> GetLocales()
    {
        List<LocaleObject> result = new List<LocaleObject>();

        UnityVKPluginNS.SimpleJSON.JSONNode node = UnityVKPluginNS.SimpleJSON.JSON.Parse(configAsset.text);

        // A broken config is logged and gives no locales.
        if (node == null)
        {
            DebugUtils.LogException("Cannot load data. Wrong or broken localization config format.");
            return result;
        }

        for (int i = 0; i < node.Count; i++)
        {
            result.Add(new LocaleObject(node[i]));
        }

        return result;
    }
}
