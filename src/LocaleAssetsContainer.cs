/*
 * Component holding a language and five inspector-assigned TextAsset fields, with no logic.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class LocaleAssetsContainer : MonoBehaviour
{
    public SystemLanguage language;
    public TextAsset main, tutorial, tutorialIcons, hints, social;
}
