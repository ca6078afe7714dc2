// The host's part: what Unity itself does for the scripts. It registers the config prefab, builds
// one scene of the project's own components, runs its frames on the stand-in engine in stubs/ and
// clicks through the VK test screen by the buttons' captions, as a tester would.
using UnityEngine;
using UnityVKPluginNS.Test;

public static class Program
{
    private static void frames(int count)
    {
        for (int i = 0; i < count; ++i)
            Engine.Frame(0.02f);
    }

    private static LocalizationManager.SLocFile csv(string text)
    {
        LocalizationManager.SLocFile file = new LocalizationManager.SLocFile();
        file.name = "default";
        file.file = new TextAsset(text);
        return file;
    }

    private static void printScreen()
    {
        string[] controls = Engine.controls;
        Debug.Log("[Example] VK test screen log:\n" + controls[controls.Length - 1]);
    }

    public static void Main()
    {
        // The config prefab, as Unity's Resources folder holds it.
        GameObject config = new GameObject("LocalizationConfig");
        Engine.AddResource("LocalizationConfig", config);
        config.AddComponent<LocaleConfigContainer>().configAsset = Resources.Load<TextAsset>("LocalizationConfig");
        LocalizationManager manager = LocalizationManager.instance;
        manager.SetFile(SystemLanguage.English, csv("title,Doors\nplay,Play\n"));
        manager.SetFile(SystemLanguage.Russian, csv("title,Двери\nplay,Играть\n"));
        manager.SwitchToLocale(SystemLanguage.English, false, true, false);

        // The scene: objects are built inactive, so their fields are set before Awake, as when Unity
        // loads a scene.
        GameObject tests = new GameObject("Tests");
        tests.AddComponent<TestStringUtils>();
        tests.AddComponent<TestEventDispatcher>();

        GameObject localization = new GameObject("Localization");
        localization.tag = "LocalizationScene";
        localization.SetActive(false);
        UILabel title = new GameObject("Title").AddComponent<UILabel>();
        title.text = "title";
        UILabel play = new GameObject("Play").AddComponent<UILabel>();
        play.text = "play";
        localization.AddComponent<LocalizationScene>().Labels = new UILabel[] { title, play };
        localization.SetActive(true);

        GameObject screen = new GameObject("VKTest");
        screen.SetActive(false);
        VKTest vkTest = screen.AddComponent<VKTest>();
        vkTest.AppID = "5000000";
        vkTest.groupID = "1";
        vkTest.screenshotCamera = new GameObject("Camera").AddComponent<Camera>();
        screen.SetActive(true);

        frames(2);
        Debug.Log("[Example] labels: " + title.text + ", " + play.text);
        manager.SwitchToLocale(SystemLanguage.Russian, false, false, false);
        Debug.Log("[Example] labels: " + title.text + ", " + play.text);

        string[] clicks = {
            "init", "login", "get user info", "get", "get app friends", "get", "friends get list", "send request",
            "get invite list", "friends get list", "invite", "group join", "group is member", "delete app requests",
            "save photo", "logout"
        };
        for (int i = 0; i < clicks.Length; ++i)
        {
            Debug.Log("[Example] click: " + clicks[i]);
            Engine.Click(clicks[i]);
            frames(2);
            if (i == 7)
                printScreen();
        }
        printScreen();
    }
}
