/*
 * Tests for AdsManager through two subclasses: ChartboostAds, whose one network is the Chartboost
 * implementation, and RankedAds, whose networks are fake RankedNetwork objects taken from a static
 * list. The Chartboost test steps frames with Engine.Frame to follow caching, the audio pause
 * during a show, and the start and finish events. The ranked test checks how an id from
 * GetAvaibleAdsId maps onto the networks ordered by priority.
 */
using System;
using System.Collections.Generic;
using ADS;
using ChartboostSDK;
using UnityEngine;
using Xunit;

// The game supplies its networks by subclassing AdsManager.
public class ChartboostAds : AdsManager
{
    protected override List<IAdsImplementation> CreateAdsImplementaionts()
    {
        return new List<IAdsImplementation> { new ChartBoostAdsImplementation(1) };
    }
}

public class RankedAds : AdsManager
{
    /// <summary>
    /// Static because CreateAdsImplementaionts takes no arguments, so a test sets it before
    /// constructing RankedAds, as the test below does.
    /// </summary>
    public static List<IAdsImplementation> networks;

    protected override List<IAdsImplementation> CreateAdsImplementaionts()
    {
        return networks;
    }
}

public class RankedNetwork : IAdsImplementation
{
    public event Action<string> OnAdsStarted;
    public event Action<bool, string> OnAdsFinished;

    public RankedNetwork(int priority, bool available)
    {
        this.priority = priority;
        this.available = available;
    }

    public int priority { get; private set; }
    public bool available;
    public string shownZone;

    public void Clear() { }
    public bool IsAdsAvailable(string zoneName) { return available; }

    /// <summary>
    /// Raises start and then a completed finish inside the call, with no frame in between;
    /// shownZone records which network was picked.
    /// </summary>
    public bool ShowAds(string zoneName)
    {
        shownZone = zoneName;
        OnAdsStarted.Call(zoneName);
        OnAdsFinished.Call(true, zoneName);
        return true;
    }
}

public class AdsTests
{
    [Fact]
    public void ChartboostShowsVideoThenInterstitial()
    {
        ChartboostAds ads = new ChartboostAds();
        List<string> events = new List<string>();
        ads.OnAdsShowStart += () => events.Add("start, paused " + AudioListener.pause);
        ads.OnAdsShowFinish += shown => events.Add("finish " + shown);
        using (LogCapture log = new LogCapture())
        {
            // Before any frame nothing is cached, so no id is available (-1), and showing id -1
            // fails and logs Out of range.
            Assert.Equal(-1, ads.GetAvaibleAdsId("menu"));
            Assert.False(ads.ShowAds(-1, "menu"));
            Assert.Contains("Out of range", log.text);
        }

        // One frame lets Chartboost cache, after which network 0 is available.
        Engine.Frame(0.02f);
        Assert.Equal(0, ads.GetAvaibleAdsId("menu"));
        // Audio stays paused from the start of the show until the frame that ends it, and this
        // first show uses up the rewarded video.
        Assert.True(ads.ShowAds(0, "menu"));
        Assert.True(AudioListener.pause);
        Assert.False(Chartboost.hasRewardedVideo(CBLocation.Default));
        Engine.Frame(0.02f);
        Assert.False(AudioListener.pause);
        Assert.Equal(new[] { "start, paused True", "finish True" }, events);

        events.Clear();
        // With the video gone, the second show plays the interstitial.
        Assert.True(ads.ShowAds(0, "menu"));
        Assert.False(Chartboost.hasInterstitial(CBLocation.Default));
        Engine.Frame(0.02f);
        Assert.Equal(new[] { "start, paused True", "finish True" }, events);

        events.Clear();
        // A video closed early is reported as not completed.
        Chartboost.viewerClosesVideoEarly = true;
        Assert.True(ads.ShowAds(0, "menu"));
        Engine.Frame(0.02f);
        Chartboost.viewerClosesVideoEarly = false;
        Assert.Equal(new[] { "start, paused True", "finish False" }, events);

        events.Clear();
        // Here the first attempt finds nothing to show and the second one starts; Clear then
        // unpauses the audio, and no finish event follows.
        Assert.False(ads.ShowAds(0, "menu"));
        Assert.True(ads.ShowAds(0, "menu"));
        ads.Clear();
        Assert.False(AudioListener.pause);
        Engine.Frame(0.02f);
        Assert.Equal(new[] { "start, paused True" }, events);
    }

    [Fact]
    public void NetworksAreTriedInAscendingPriority()
    {
        // Listed as high, low, mid; ordered by priority they become low (1), mid (3), high (7), so
        // ids 0, 1 and 2 refer to them in that order.
        RankedNetwork low = new RankedNetwork(1, false);
        RankedNetwork high = new RankedNetwork(7, true);
        RankedNetwork mid = new RankedNetwork(3, true);
        RankedAds.networks = new List<IAdsImplementation> { high, low, mid };
        RankedAds ads = new RankedAds();
        int finished = 0;
        ads.OnAdsShowFinish += shown => finished++;

        // low is unavailable, so the first available network is mid at id 1, and high is never
        // shown.
        int id = ads.GetAvaibleAdsId("shop");
        Assert.Equal(1, id);
        Assert.True(ads.ShowAds(id, "shop"));
        Assert.Equal("shop", mid.shownZone);
        Assert.Null(high.shownZone);
        Assert.Equal(1, finished);
        low.available = true;
        // Once low is available, it wins as id 0.
        Assert.Equal(0, ads.GetAvaibleAdsId("shop"));
        using (LogCapture log = new LogCapture())
        {
            // Id 3 is past the three networks, whose ids are 0 to 2.
            Assert.False(ads.ShowAds(3, "shop"));
            Assert.Contains("Out of range", log.text);
        }
    }
}
