// The host's part: what Unity itself does for the scripts. It builds a small scene, runs frames
// on the stand-in engine in stubs/, loads a level, pauses and quits.
using System.Collections.Generic;
using ADS;
using UnityEngine;
using UnityVKPluginNS;

// The game supplies its ad networks.
public class GameAds : AdsManager
{
    protected override List<IAdsImplementation> CreateAdsImplementaionts()
    {
        return new List<IAdsImplementation> { new ChartBoostAdsImplementation(0) };
    }
}

public static class Program
{
    public static void Main()
    {
        GameObject tests = new GameObject("Tests");
        tests.AddComponent<TestStringUtils>();
        tests.AddComponent<TestEventDispatcher>();
        FPSCounter fps = new FPSCounter();
        for (int i = 0; i <= 100; ++i)
        {
            Engine.Frame(0.02f);
            fps.Update(Time.deltaTime);
        }
        Debug.Log("[Example] fps: " + fps.fps);

        // TestEventDispatcher's calls queue themselves again forever; drop them.
        SingletonBehaviour<EventDispatcher>.instance.ClearWeekCalls();
        SingletonBehaviour<EventDispatcher>.instance.OnLevelLoadedIndex += delegate(int index) { Debug.Log("[Example] level loaded: " + index); };
        Timer.instance.AddDelayCall(delegate { Debug.Log("[Example] delay call at " + Time.time + " s"); }, 0.5f);
        for (int i = 0; i < 30; ++i)
            Engine.Frame(0.02f);

        // The config prefab, as Unity's Resources folder holds it, and a label localized from CSV.
        GameObject config = new GameObject("LocalizationConfig");
        Engine.AddResource("LocalizationConfig", config);
        config.AddComponent<LocaleConfigContainer>().configAsset = Resources.Load<TextAsset>("LocalizationConfig");
        LocalizationManager.SLocFile english = new LocalizationManager.SLocFile();
        english.name = "default";
        english.file = new TextAsset("title,Doors\ndoors,\"\"\"{0}\"\"=[[one]]\"\"one door\"\"[[other]]\"\"{0} doors\"\"\"\n");
        LocalizationManager.SLocFile russian = english;
        russian.file = new TextAsset("title,Двери\ndoors,\"\"\"{0}\"\"=[[one]]\"\"{0} дверь\"\"[[few]]\"\"{0} двери\"\"[[many]]\"\"{0} дверей\"\"\"\n");
        LocalizationManager manager = LocalizationManager.instance;
        manager.SetFile(SystemLanguage.English, english);
        manager.SetFile(SystemLanguage.Russian, russian);
        manager.SwitchToLocale(SystemLanguage.English, false, true, false);
        UILabel label = new GameObject("Title").AddComponent<UILabel>();
        label.text = "title";
        new GameObject("Labels").AddComponent<LocalizationObject>().Labels = new UILabel[] { label };
        Engine.Frame(0.02f);
        Debug.Log("[Example] " + label.text + ": " + manager.HandlePlural(string.Format(manager.GetStr("", "doors"), 1)));
        manager.SwitchToLocale(SystemLanguage.Russian, false, false, false);
        Debug.Log("[Example] " + label.text + ": " + manager.HandlePlural(string.Format(manager.GetStr("", "doors"), 22)));

        GameAds ads = new GameAds();
        ads.OnAdsShowFinish += delegate(bool shown) { Debug.Log("[Example] ad finished, shown: " + shown); };
        Engine.Frame(0.02f);
        ads.ShowAds(ads.GetAvaibleAdsId("menu"), "menu");
        Engine.Frame(0.02f);

        // VK: the plugin's Android side and VK's servers are stand-ins in stubs/.
        VKSdk vk = VKSdk.instance;
        vk.OnAuthComplete += delegate(bool success, VKAccessToken token) { Debug.Log("[Example] VK login: " + success + ", user " + token.userId); };
        VKWallPhotoSaver.OnComplete += delegate(VKWallPhotoSaver saver) { Debug.Log("[Example] wall photo: " + saver.attachmentStr); };
        vk.Init("5000000", new string[] { VKPermissions.VK_PER_WALL, VKPermissions.VK_PER_PHOTOS });
        Engine.Frame(0.02f);
        vk.Authorize(new string[] { VKPermissions.VK_PER_WALL, VKPermissions.VK_PER_PHOTOS });
        Engine.Frame(0.02f);
        new VKWallPhotoSaver(new byte[] { 0x89, 0x50, 0x4E, 0x47 }).StartLoading();
        for (int i = 0; i < 5; ++i)
            Engine.Frame(0.02f);

        Engine.LoadLevel(1);
        Engine.Pause(true);
        Engine.Quit();
    }
}
