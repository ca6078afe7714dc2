/*
 * Describes one locale entry of the localization config and converts it to and from SimpleJSON
 * nodes. The JSON constructor and SetProperties parse the language name into SystemLanguage and
 * the active flag into a bool, and they throw for entries that fail isValid. ToJSON writes the
 * same five keys back. isNew is true for objects built with the parameterless constructor until
 * ToJSON is first called.
 */
using System;
using System.Collections.Generic;
using UnityVKPluginNS.SimpleJSON;
using UnityEngine;
using Object = UnityEngine.Object;

public class LocaleObject
{
    #region Private members
    private bool _isActive;

    private const string ID_KEY = "id";
    private const string SYSTEM_LANGUAGE_KEY = "language";
    private const string ICON_NAME_KEY = "iconName";
    private const string ACTIVE_KEY = "isActive";
    private const string DISPLAY_NAME_KEY = "displayName";
    #endregion

    public string id { get; private set; }
    public SystemLanguage language { get; private set; }
    public string iconName { get; private set; }
    public string displayName { get; private set; }
    public bool isEnabled { get; private set; }
    public List<SystemLanguage> defaultSystemLanguages { get; private set; }
    /// <summary>
    /// Shows if this config is new, and will be recalculated to .json on Editor code loading
    /// </summary>
    public bool isNew { get; private set; }

    /// <summary>
    /// id and iconName must not be rejected by StringUtils.IsEmptyOrZero and language must not be
    /// Unknown; displayName is not checked.
    /// </summary>
    public bool isValid
    {
        get
        {
            return !StringUtils.IsEmptyOrZero(id) &&
                   !StringUtils.IsEmptyOrZero(iconName) &&
                   !language.Equals(SystemLanguage.Unknown);
        }
    }

    public LocaleObject()
    {
        language = SystemLanguage.Unknown;
        id = string.Empty;
        iconName = string.Empty;
        displayName = string.Empty;
        isNew = true;
        isEnabled = false;
    }

    public LocaleObject(JSONNode json)
    {
        // Each key is read from the node as a string, and the ArgumentException or
        // KeyNotFoundException thrown by SetProperties propagates out of this constructor.
        bool isWorked = SetProperties(json[ID_KEY],
            json[SYSTEM_LANGUAGE_KEY],
            json[ICON_NAME_KEY],
            json[DISPLAY_NAME_KEY],
            json[ACTIVE_KEY]);

        if (!isWorked)
        {
            throw new KeyNotFoundException("Localization json is broken or wrong format!");
        }

        isNew = false;

    }

    public JSONNode ToJSON()
    {
        isNew = false;

        JSONClass json = new JSONClass();
        json.Add(ID_KEY, id);
        json.Add(SYSTEM_LANGUAGE_KEY, language.ToString());
        json.Add(ICON_NAME_KEY, iconName);
        json.Add(DISPLAY_NAME_KEY, displayName);
        // Written as "True" or "False", which bool.TryParse in SetProperties reads back.
        json.Add(ACTIVE_KEY, isEnabled.ToString());
        return json;
    }

    public bool SetProperties(string id, string sysLanguage, string iconName, string displayName, string isActive)
    {
        SystemLanguage locale;
        // An unparsable language name throws KeyNotFoundException before any property changes.
        if (StringUtils.TryParseEnum(sysLanguage, out locale))
        {
            // bool.TryParse sets _isActive to false when isActive is null or not a boolean word,
            // so a missing key disables the locale.
            _isActive = isEnabled;

            bool.TryParse(isActive, out _isActive);

            // Properties are assigned before the isValid check, so an entry that is rejected by
            // the throw below leaves this object holding the rejected values.
            this.id = id;
            this.language = locale;
            this.iconName = iconName;
            this.isEnabled = _isActive;
            this.displayName = displayName;
            
            if (!isValid)
            {
                throw new ArgumentException("Info is not full");
            }

            return true;
        }
        else
        {
            throw new KeyNotFoundException("There is no such language");
        }
    }
}
