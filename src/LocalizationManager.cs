using System;
using System.Collections.Generic;

using UnityEngine;

using UnityVKPluginNS.SimpleJSON;

using Gallator.Utils.Localization;


/// <summary>
/// Управляет текущей локалью + сязанными с ней параметрами (число падежей и т. д)
/// </summary>
public class LocalizationManager : Singleton<LocalizationManager>
{
    #region KEYS
    /// <summary>
    /// Player prefs key that stores the locale id, not the enum name.
    /// </summary>
    private const string KEY_LAST_LOCALE = "LocalizationManager.lastLocale";
    #endregion
    #region CONSTS
    private const string DEF_FILE_NAME = "default";
    private const string CONFIG_FILENAME = "LocalizationConfig";
    #endregion

    /// <summary>
    /// Pairs a logical file name, such as the default one, with its CSV asset.
    /// </summary>
    public struct SLocFile
    {
        public string name;
        public TextAsset file;
    }

    private PluralParser mPluralParser;
    private SystemLanguage mCurrentLocale;
    /// <summary>
    /// Raw assets per language and file name. They are parsed lazily into mParsers for the current
    /// locale only.
    /// </summary>
    private Dictionary<SystemLanguage, Dictionary<string, TextAsset>> mLocData;
    /// <summary>
    /// Parser cache for the current locale. It must be cleared whenever mCurrentLocale changes, or
    /// stale phrases would be served.
    /// </summary>
    private Dictionary<string, IParser> mParsers;
    private string mDefaultFileName;
    private LocalizationConfig mConfig;

    public event Action OnLocaleChanged;

    public SystemLanguage currentLocale
    {
        get { return mCurrentLocale; }
    }

    public LocaleObject currentLocaleObject
    {
        get { return mConfig.GetLocaleObject(mCurrentLocale); }
    }

    public SystemLanguage desiredLocale
    {
        get { return DetectDefaultLocale(); }
    }

    private bool isInvalidLocales
    {
        get { return mLocData == null || mLocData.Count == 0; }
    }

    public IEnumerable<LocaleObject> availableLanguages
    {
        get { return mConfig.allData; }
    }

    /// <summary>
    /// Runs in the constructor, so the config and player prefs are read when the singleton is
    /// created.
    /// </summary>
    public LocalizationManager()
    {
        InitData();
    }

    /// <summary>
    /// Удаляет весь контент, загруженный ранее через <see cref="SetFile"/>
    /// </summary>
    public void Clear()
    {
        mLocData.Clear();
        mParsers.Clear();
    }

    /// <summary>
    /// Задает файл по умолчанию, т. е. если в функции <see cref="GetStr(string localeKey)"/>
    /// <b>localeKey</b> будет задан с помощью функции <see cref="SetFile"/>
    /// </summary>
    /// <param name="localeKey">id файла, например "main"</param>
    public void SetDefaultLocFile(string fileName)
    {
        mDefaultFileName = fileName;
    }

    /// <summary>
    /// Задает файл для языковой версии
    /// </summary>
    /// <param name="localeKey">тип языка, см <see cref="SystemLanguage"/></param>
    /// <param name="file">csv файл с локализацией</param>
    public void SetFile(SystemLanguage localeKey, SLocFile file)
    {
        Dictionary<string, TextAsset> fileData;

        // Calling it again for the same language and file name replaces the asset.
        if (!mLocData.TryGetValue(localeKey, out fileData))
        {
            fileData = new Dictionary<string, TextAsset>();
            mLocData.Add(localeKey, fileData);
        }

        fileData[file.name] = file.file;

        // The cached parser is dropped only when it belongs to the current locale. Labels are
        // refreshed only if that file had been parsed already.
        if (localeKey == mCurrentLocale)
        {
            if (mParsers.ContainsKey(file.name))
            {
                mParsers.Remove(file.name);
                NotifyAll();
            }
        }
    }

    /// <summary>
    /// Вернуть контент текущего файла
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns>null, если файл не найден или не задан</returns>
    public string GetFileContent(string fileName)
    {
        try
        {
            // A missing locale or file raises KeyNotFoundException, which is logged, and null is
            // returned.
            return mLocData[mCurrentLocale][fileName].text;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return null;
    }

    /// <summary>
    /// Вернуть значение текущего файла для конкретного ключа из фразо-севого словаря
    /// <param name="fileName">название файла из csv, если пустая строка или 'default', тогда будет взят весь фразо-словарь</param>
    /// <param name="key">ключ из csv</param>
    /// <returns>строка, для текущей локали</returns>
    /// </summary>
    public string GetStr(string fileName, string key)
    {
        // Only null or empty falls back to the default file name.
        if (string.IsNullOrEmpty(fileName))
        {
            fileName = mDefaultFileName;
        }

        return GetStrFromFile(fileName, key);
    }

    public IDictionary<string, string> GetPhrases(string fileName)
    {
        IParser parser = GetParser(fileName);

        return parser != null ? parser.phrases : null;
    }

    /// <summary>
    /// Вернуть значение для числа, если в файле указано, например:
    /// "Doors: {0}"=[[0]]"нет препятствий"[[1]]"препятствие"[[one]]"препятствия"[[few]]"препятствий"
    /// </summary>
    /// <param name="aText">строка по типу выше</param>
    public string HandlePlural(string aText)
    {
        return mPluralParser.Parse(aText);
    }

    /// <summary>
    /// Меняет текущий язык
    /// </summary>
    /// <param name="key">тип языка</param>
    /// <param name="inAwake">метод <see cref="SwitchToLocale"/>вызван из метода Awake</param>
    /// <param name="forceUpdate">обновить локализацию, даже если текущий язык равен выбранному <paramref name="key"/></param>
    public void SwitchToLocale(SystemLanguage key, bool inAwake, bool forceUpdate, bool saveLanguage)
    {
        // With no files registered the switch is skipped entirely, so mCurrentLocale keeps its old
        // value.
        if (isInvalidLocales)
        {
            Debug.Log("[LocalizationManager] invalid locales data");
            return;
        }

        if (forceUpdate == false)
        {
            // When called from initialization, the switch runs even if the language is the same,
            // so the plural parser is set up.
            if (mCurrentLocale == key && inAwake == false)
            {
                return;
            }
        }

        mParsers.Clear();

        mPluralParser.SetLocale(key);

        mCurrentLocale = key;

        // Listeners are not notified during initialization, since no labels are registered yet.
        if (!inAwake)
        {
            NotifyAll();
        }

        if(saveLanguage)
        {
            // The config id is saved. If the language has no config entry, an empty string is
            // saved, and it resolves to no locale later.
            PlayerPrefs.SetString(KEY_LAST_LOCALE, mConfig.GetLocaleID(key));
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Gets id. id is main unique key which is used to determine concrete locale, e.g. "nl-be", "en"
    /// </summary>
    /// <param name="lang"></param>
    /// <returns></returns>
    public string GetLocaleID(SystemLanguage lang)
    {
        return mConfig.GetLocaleID(lang);
    }

    public LocaleObject GetLocaleById(string id)
    {
        return mConfig.GetLocaleByID(id);
    }

    public void SetConfig(LocaleConfigContainer configContainer)
    {
        mConfig.UpdateData(configContainer);
    }


    private void InitData()
    {
        mConfig = new LocalizationConfig();
        mParsers = new Dictionary<string, IParser>();
        mLocData = new Dictionary<SystemLanguage, Dictionary<string, TextAsset>>();

        // The config must be loaded before DetectDefaultLocale, because that reads saved ids and
        // enabled flags from it.
        InitAvailableLanguages();

        mDefaultFileName = DEF_FILE_NAME;

        mCurrentLocale = DetectDefaultLocale();

        mPluralParser = new PluralParser(mCurrentLocale);

        // mLocData is still empty at this point, so this call returns at the invalid-locales
        // check.
        SwitchToLocale(mCurrentLocale, true, false, false);
    }

    private string GetStrFromFile(string fileName, string key)
    {
        // Before any file is registered, the key is returned with a prefix instead of throwing.
        if (isInvalidLocales)
            return "Loc: " + key;

        IParser data = GetParser(fileName);

        if (data == null)
        {
            return key;
        }

        string res = "";

        // The three results are told apart: a missing file gives the bare key, a missing key or
        // empty value gives a prefixed marker.
        if (data.phrases.TryGetValue(key, out res))
        {
            if (res.Length == 0)
            {
                res = "Empty Key: " + key;
            }
        }
        else
        {
            res = "Key not found: " + key;
        }

        return res;
    }

    private IParser GetParser(string fileName)
    {
        IParser data = null;

        // Parsers are created on first use for the current locale and reused until the next
        // switch.
        if (!mParsers.TryGetValue(fileName, out data))
        {
            if (!mLocData.ContainsKey(mCurrentLocale) || !mLocData[mCurrentLocale].ContainsKey(fileName))
            {
                return null;
            }

            data = new CsvParser();
            data.Load(mLocData[mCurrentLocale][fileName]);
            mParsers.Add(fileName, data);
        }

        return data;
    }

    private void NotifyAll()
    {
        // A LocalizationScene is found only by its tag. Components in other scenes or untagged
        // ones are not refreshed.
        LocalizationScene scene = LocalizationScene.TryToFindInScene();

        if (scene != null)
        {
            scene.UpdateLocalization();
        }

        SaveCalls.Call(OnLocaleChanged);
    }


    /// <summary>
    /// Order of choice: the saved locale, then the device language, then the hard fallback below. A
    /// saved locale that is disabled still falls through to that fallback.
    /// </summary>
    private SystemLanguage DetectDefaultLocale()
    {
        SystemLanguage sysLang = GetLastSavedLocale();
        
        if(sysLang == SystemLanguage.Unknown)
        {
            sysLang = Application.systemLanguage;
        }

        if (mConfig.IsLangEnabled(sysLang))
        {
            return sysLang;
        }

        return GetLocaleBySystemLanguage(sysLang);
    }

    private SystemLanguage GetLastSavedLocale()
    {
        SystemLanguage sysLang = SystemLanguage.Unknown;

        if (PlayerPrefs.HasKey(KEY_LAST_LOCALE))
        {
            string currentId = PlayerPrefs.GetString(KEY_LAST_LOCALE);
            LocaleObject data = GetLocaleById(currentId);

            if (data != null)
            {
                sysLang = data.language;
            }
        }

        return sysLang;
    }

    private void InitAvailableLanguages()
    {
        GameObject config = Resources.Load<GameObject>(CONFIG_FILENAME);

        if (config == null)
        {
            return;
        }

        LocaleConfigContainer configContainer = config.GetComponent<LocaleConfigContainer>();

        mConfig.UpdateData(configContainer);
    }

    /// <summary>
    /// Any language other than English, including one enabled in the config but disabled here, maps
    /// to Russian.
    /// </summary>
    private static SystemLanguage GetLocaleBySystemLanguage(SystemLanguage language)
    {
        switch (language)
        {
            case SystemLanguage.English:
                {
                    return SystemLanguage.English;
                }
        }

        return SystemLanguage.Russian;
    }
}
