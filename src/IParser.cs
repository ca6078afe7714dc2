using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A phrase file parser, as LocalizationManager uses it: Load fills phrases from a text asset.
/// </summary>
public interface IParser
{
    Dictionary<string, string> phrases { get; }

    void Load(TextAsset textAsset);
}
