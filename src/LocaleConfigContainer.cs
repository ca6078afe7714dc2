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

        SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(configAsset.text);

        // The logged error does not stop execution. node.Count after it throws if node is null.
        if (node == null)
        {
            DebugUtils.LogException("Cannot load data. Wrong or broken localization config format.");
        }

        for (int i = 0; i < node.Count; i++)
        {
            result.Add(new LocaleObject(node[i]));
        }

        return result;
    }
}
