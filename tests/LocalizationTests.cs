/*
 * Exercises the localization code. LocaleObject and LocalizationConfig parse locale entries from
 * JSON. LocalizationManager loads per-language CSV files and serves strings, plural forms and
 * locale switches. Labels and the CSV and PO parsers are checked on small inline texts. The
 * manager reads the registered config prefab and the saved PlayerPrefs when it is constructed, so
 * the helpers register the config once, wipe the prefs and set the system language before creating
 * a manager, and only then add the files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gallator.Utils.Localization;
using UnityEngine;
using UnityVKPluginNS.SimpleJSON;
using Xunit;

public class LocalizationTests
{
    private const string KEY_LAST_LOCALE = "LocalizationManager.lastLocale";
    /// <summary>
    /// Holds three phrases: "hello", "empty" with no value, and a quoted key with a comma and
    /// doubled quotes whose quoted value spans two lines. The CRLF ending and the trailing blank
    /// line add no phrase, which is why GetPhrases counts 3.
    /// </summary>
    private const string EN = "hello,Hello\nempty,\n\"quoted, \"\"text\"\"\",\"line one\nline two\"\r\n\n";
    private const string RU = "hello,Привет\n";

    private static bool sConfigRegistered;

    /// <summary>
    /// Registers the config prefab from the shipped JSON, as Unity's Resources folder holds it.
    /// </summary>
    private static void registerConfig()
    {
        // The engine's resource registry lives for the whole process, so the prefab is added only
        // on the first call.
        if (sConfigRegistered)
            return;
        sConfigRegistered = true;
        GameObject config = new GameObject("LocalizationConfig");
        Engine.AddResource("LocalizationConfig", config);
        config.AddComponent<LocaleConfigContainer>().configAsset = Resources.Load<TextAsset>("LocalizationConfig");
    }

    private static LocalizationManager newManager(SystemLanguage systemLanguage)
    {
        registerConfig();
        // Removing any saved locale and setting the system language before construction makes the
        // start locale depend on the language alone.
        PlayerPrefs.DeleteAll();
        Application.systemLanguage = systemLanguage;
        LocalizationManager manager = new LocalizationManager();
        // Files are added after construction, so each language gets a "default" and a "menu" file.
        addFiles(manager);
        return manager;
    }

    private static void addFiles(LocalizationManager manager)
    {
        manager.SetFile(SystemLanguage.English, file("default", EN));
        manager.SetFile(SystemLanguage.Russian, file("default", RU));
        manager.SetFile(SystemLanguage.English, file("menu", "play,Play\n"));
        manager.SetFile(SystemLanguage.Russian, file("menu", "play,Играть\n"));
    }

    private static LocalizationManager.SLocFile file(string name, string text)
    {
        LocalizationManager.SLocFile locFile = new LocalizationManager.SLocFile();
        locFile.name = name;
        locFile.file = new TextAsset(text);
        return locFile;
    }

    private static LocaleConfigContainer container(string text)
    {
        GameObject go = new GameObject("config");
        LocaleConfigContainer configContainer = go.AddComponent<LocaleConfigContainer>();
        configContainer.configAsset = new TextAsset(text);
        return configContainer;
    }

    [Fact]
    public void LocaleObjectParsesAndWritesItsEntry()
    {
        const string entry = "{\"id\":\"en\",\"language\":\"English\",\"iconName\":\"flag_en\",\"displayName\":\"English\",\"isActive\":\"True\"}";
        LocaleObject locale = new LocaleObject(JSON.Parse(entry));
        Assert.Equal("en", locale.id);
        Assert.Equal(SystemLanguage.English, locale.language);
        Assert.True(locale.isEnabled && locale.isValid);
        Assert.False(locale.isNew);
        // The round trip reproduces the input exactly, keeping the key order and the "True"
        // string.
        Assert.Equal(entry, locale.ToJSON().ToString());

        // An unknown language name raises KeyNotFoundException, while a missing id or an empty
        // icon name raises ArgumentException.
        Assert.Throws<KeyNotFoundException>(() => new LocaleObject(JSON.Parse(entry.Replace("English\",\"icon", "Klingon\",\"icon"))));
        Assert.Throws<ArgumentException>(() => new LocaleObject(JSON.Parse(entry.Replace("\"id\":\"en\",", ""))));
        Assert.Throws<ArgumentException>(() => new LocaleObject(JSON.Parse(entry.Replace("flag_en", ""))));
        // Only a LocaleObject built without an entry counts as new.
        Assert.True(new LocaleObject().isNew);
    }

    [Fact]
    public void LocalizationConfigFindsLocales()
    {
        LocalizationConfig config = new LocalizationConfig();
        config.UpdateData(container("[{\"id\":\"en\",\"language\":\"English\",\"iconName\":\"i\",\"isActive\":\"True\"}," +
                                    "{\"id\":\"ru\",\"language\":\"Russian\",\"iconName\":\"i\",\"isActive\":\"False\"}]"));
        Assert.Equal(2, new List<LocaleObject>(config.allData).Count);
        Assert.Equal("ru", config.GetLocaleID(SystemLanguage.Russian));
        // An unmatched language gives an empty id, not null, whereas an unknown id below gives
        // null.
        Assert.Equal("", config.GetLocaleID(SystemLanguage.Unknown));
        Assert.Equal(SystemLanguage.English, config.GetLocaleByID("en").language);
        Assert.Null(config.GetLocaleByID("de"));
        Assert.True(config.IsLangEnabled(SystemLanguage.English));
        Assert.False(config.IsLangEnabled(SystemLanguage.Russian));
        Assert.False(config.IsLangEnabled(SystemLanguage.Unknown));

        using (LogCapture log = new LogCapture())
        {
            // Malformed JSON yields no locales and a logged message instead of an exception.
            Assert.Empty(container("{broken").GetLocales());
            Assert.Contains("Cannot load data", log.text);
        }
    }

    [Fact]
    public void ManagerServesStringsOfTheCurrentLocale()
    {
        registerConfig();
        LocalizationManager manager = new LocalizationManager();
        // A manager with no files answers every key with the "Loc: " prefix.
        Assert.Equal("Loc: hello", manager.GetStr("", "hello"));
        manager = newManager(SystemLanguage.English);
        Assert.Equal(SystemLanguage.English, manager.currentLocale);
        // Null and empty file names both mean the default file.
        Assert.Equal("Hello", manager.GetStr(null, "hello"));
        Assert.Equal("Play", manager.GetStr("menu", "play"));
        Assert.Equal("Key not found: nope", manager.GetStr("", "nope"));
        Assert.Equal("Empty Key: empty", manager.GetStr("", "empty"));
        Assert.Equal("line one\nline two", manager.GetStr("", "quoted, \"text\""));
        // An unknown file name returns the bare key, unlike a missing key in a known file, which
        // gets the "Key not found: " prefix.
        Assert.Equal("play", manager.GetStr("nofile", "play"));
        Assert.Equal(3, manager.GetPhrases("default").Count);
        Assert.Equal(EN, manager.GetFileContent("default"));
        using (LogCapture log = new LogCapture())
        {
            Assert.Null(manager.GetFileContent("nofile"));
            Assert.Contains("KeyNotFoundException", log.text);
        }

        int changed = 0;
        manager.OnLocaleChanged += () => changed++;
        // With the last flag false the switch is not saved to PlayerPrefs, as the check at the end
        // of this block confirms.
        manager.SwitchToLocale(SystemLanguage.Russian, false, false, false);
        Assert.Equal(1, changed);
        Assert.Equal("Привет", manager.GetStr("", "hello"));
        Assert.Equal("ru", manager.currentLocaleObject.id);
        manager.SetDefaultLocFile("menu");
        Assert.Equal("Играть", manager.GetStr("", "play"));
        // Replacing a file of the current locale takes effect at once and raises OnLocaleChanged
        // again, which brings the count to 2.
        manager.SetFile(SystemLanguage.Russian, file("menu", "play,Начать\n"));
        Assert.Equal("Начать", manager.GetStr("", "play"));
        Assert.Equal(2, changed);
        Assert.False(PlayerPrefs.HasKey(KEY_LAST_LOCALE));

        manager.Clear();
        Assert.Equal("Loc: play", manager.GetStr("", "play"));
        // After Clear, the switch to English leaves the current locale at Russian.
        manager.SwitchToLocale(SystemLanguage.English, false, false, false);
        Assert.Equal(SystemLanguage.Russian, manager.currentLocale);
    }

    [Fact]
    public void SavedLocaleAndSystemLanguagePickTheStartLocale()
    {
        LocalizationManager manager = newManager(SystemLanguage.English);
        // With the last flag true the locale id is saved, and a manager built without wiping the
        // prefs starts in that locale.
        manager.SwitchToLocale(SystemLanguage.Russian, false, false, true);
        Assert.Equal("ru", PlayerPrefs.GetString(KEY_LAST_LOCALE));
        Assert.Equal(SystemLanguage.Russian, new LocalizationManager().currentLocale);

        // With nothing saved, an unknown system language starts in Russian, while an English one
        // asks for English.
        Assert.Equal(SystemLanguage.Russian, newManager(SystemLanguage.Unknown).currentLocale);
        Assert.Equal(SystemLanguage.English, newManager(SystemLanguage.English).desiredLocale);
        // Persists the prefs as the last newManager left them, with no saved locale.
        PlayerPrefs.Save();
    }

    [Fact]
    public void HandlePluralPicksTheFormForTheNumber()
    {
        // Exact numbers are listed before plural categories. The asterisk on the "one" form tells
        // it apart from the exact [[1]] form in the results.
        const string doors = "\"Doors: {0}\"=[[0]]\"нет препятствий\"[[1]]\"препятствие\"[[one]]\"препятствие*\"[[few]]\"препятствия\"[[many]]\"препятствий\"";
        LocalizationManager manager = newManager(SystemLanguage.Russian);
        Assert.Equal("нет препятствий", manager.HandlePlural(string.Format(doors, 0)));
        // For 1, the exact [[1]] form wins over the "one" category.
        Assert.Equal("препятствие", manager.HandlePlural(string.Format(doors, 1)));
        Assert.Equal("препятствия", manager.HandlePlural(string.Format(doors, 3)));
        Assert.Equal("препятствий", manager.HandlePlural(string.Format(doors, 5)));
        // 12 falls in "many" like 5. 21 ends in 1 but not in 11, so it is "one" and gets the
        // starred form.
        Assert.Equal("препятствий", manager.HandlePlural(string.Format(doors, 12)));
        Assert.Equal("препятствие*", manager.HandlePlural(string.Format(doors, 21)));
        Assert.Equal("plain text", manager.HandlePlural("plain text"));

        const string apples = "\"{0} apples\"=[[one]]\"an apple\"[[other]]\"apples\"";
        manager.SwitchToLocale(SystemLanguage.English, false, false, false);
        Assert.Equal("an apple", manager.HandlePlural(string.Format(apples, 1)));
        Assert.Equal("apples", manager.HandlePlural(string.Format(apples, 2)));
        // When no form matches, the quoted text itself is returned.
        Assert.Equal("many apples", manager.HandlePlural("\"many apples\"=[[one]]\"an apple\""));
    }

    [Fact]
    public void CsvParserRejectsARepeatedKey()
    {
        CsvParser parser = new CsvParser();
        // A key repeated anywhere in the file is rejected with exactly System.Exception.
        Assert.Throws<Exception>(() => parser.Load(new TextAsset("a,1\nb,2\na,3")));
    }

    [Fact]
    public void LabelsShowPhrasesAndFollowTheLocale()
    {
        LocalizationManager manager = LocalizationManager.instance;
        Engine.LoadLevel(0);
        // The manager singleton persists between tests, so it is emptied and refilled before the
        // labels are built.
        manager.Clear();
        addFiles(manager);
        manager.SwitchToLocale(SystemLanguage.English, false, true, false);

        UILabel objectLabel = new GameObject("label").AddComponent<UILabel>();
        objectLabel.text = "hello";
        UILabel menuLabel = new GameObject("menu").AddComponent<UILabel>();
        menuLabel.text = "play";
        LocalizationObject locObject = new GameObject("LocalizationObject").AddComponent<LocalizationObject>();
        // The null entry checks that a missing label in the list is tolerated.
        locObject.Labels = new[] { objectLabel, null };
        LocalizationObject.SCustomFileLabels custom = new LocalizationObject.SCustomFileLabels();
        custom.fileName = "menu";
        custom.labels = new[] { menuLabel };
        locObject.customFileLabels = new[] { custom };

        UILabel sceneLabel = new GameObject("sceneLabel").AddComponent<UILabel>();
        sceneLabel.text = "hello";
        GameObject sceneObject = new GameObject("LocalizationScene");
        sceneObject.tag = "LocalizationScene";
        // Keeping the object inactive while the component is added lets its Labels be set before
        // it is enabled.
        sceneObject.SetActive(false);
        sceneObject.AddComponent<LocalizationScene>().Labels = new[] { sceneLabel };
        sceneObject.SetActive(true);

        // The labels start out holding keys. One frame replaces them with phrases from the default
        // file, or from "menu" for the custom-file label.
        Engine.Frame(0.02f);
        Assert.Equal("Hello", objectLabel.text);
        Assert.Equal("Play", menuLabel.text);
        Assert.Equal("Hello", sceneLabel.text);

        // A locale switch re-translates every label at once, without waiting for a frame.
        manager.SwitchToLocale(SystemLanguage.Russian, false, false, false);
        Assert.Equal("Привет", objectLabel.text);
        Assert.Equal("Играть", menuLabel.text);
        Assert.Equal("Привет", sceneLabel.text);

        Engine.LoadLevel(0);
        manager.SwitchToLocale(SystemLanguage.English, false, false, false);
        // After a level load the label no longer follows locale switches and keeps its Russian
        // text.
        Assert.Equal("Привет", objectLabel.text);
    }

    [Fact]
    public void POParserLoadsSavesAndRejectsDuplicates()
    {
        // Contains a comment line, blank lines, a msgid split over continuation lines, an escaped
        // \n in msgstr, and a last entry with no trailing blank line. All three entries must load.
        const string po = "# comment\n\nmsgid \"hello\"\nmsgstr \"Hello\"\n\nmsgid \"\"\n\"long \"\n\"id\"\nmsgstr \"first\\n\"\n\"second\"\nmsgid \"last\"\nmsgstr \"Last\"";
        POParser parser = new POParser();
        parser.Load(new TextAsset(po));
        Assert.Equal(3, parser.phrases.Count);
        Assert.Equal("Hello", parser.phrases["hello"]);
        Assert.Equal("first\nsecond", parser.phrases["long id"]);
        Assert.Equal("Last", parser.phrases["last"]);

        string path = Path.Combine(Path.GetTempPath(), "po-" + Guid.NewGuid() + ".po");
        parser.Save(path);
        POParser reloaded = new POParser();
        reloaded.Load(new TextAsset(File.ReadAllText(path)));
        File.Delete(path);
        // Saving and reloading yields an equal dictionary.
        Assert.Equal(parser.phrases, reloaded.phrases);

        // A repeated msgid throws exactly System.Exception.
        Assert.Throws<Exception>(() => new POParser().Load(new TextAsset(po + "\nmsgid \"hello\"\nmsgstr \"again\"")));
    }
}
