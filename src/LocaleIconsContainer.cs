/*
 * Component holding an inspector-assigned list of textures, with no logic.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocaleIconsContainer : MonoBehaviour
{
    public List<Texture2D> icons;
}
