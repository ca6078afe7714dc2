/*
 * Component holding an inspector-assigned list of text assets, with no logic.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationCsvConverter : MonoBehaviour
{
    public List<TextAsset> localizationFiles;
}
