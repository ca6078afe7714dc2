/*
 * Checks the process-wide EventDispatcher and Timer singletons by running the fake Engine a frame
 * at a time and recording what fires. The dispatcher test writes each handler's name into one
 * list, so both which events fire and their order are asserted. The other tests count calls and
 * read captured log output. Handlers and queued calls are taken off before each test ends because
 * the singletons outlive it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EventTests
{
    [Fact]
    public void EventDispatcherPassesOnFrameAndAppEvents()
    {
        EventDispatcher dispatcher = SingletonBehaviour<EventDispatcher>.instance;
        List<string> events = new List<string>();
        Action single = () => events.Add("single");
        Action strong = () => events.Add("strong");
        Action update = () => events.Add("update");
        Action late = () => events.Add("late");
        Action fixedUpdate = () => events.Add("fixed");
        Action loaded = () => events.Add("loaded");
        Action<int> loadedIndex = i => events.Add("loaded " + i);
        Action<bool> paused = p => events.Add("paused " + p);
        Action quit = () => events.Add("quit");
        dispatcher.OnUpdate += update;
        dispatcher.OnLateUpdate += late;
        dispatcher.OnFixedUpdate += fixedUpdate;
        dispatcher.OnLevelLoaded += loaded;
        dispatcher.OnLevelLoadedIndex += loadedIndex;
        dispatcher.OnAppPaused += paused;
        dispatcher.OnAppQuit += quit;
        try
        {
            dispatcher.AddSingleCall(single);
            // Queuing the same call twice still runs it only once: "single" appears a single time
            // in the frame below.
            dispatcher.AddSingleCall(single);
            dispatcher.AddSingleCall(strong, true);
            Engine.Frame(0.02f);
            // Within one frame, fixed-update handlers run first, then the queued single calls in
            // the order they were queued, then update, then late update.
            Assert.Equal(new[] { "fixed", "single", "strong", "update", "late" }, events);

            events.Clear();
            dispatcher.AddSingleCall(single);
            dispatcher.AddSingleCall(strong, true);
            // Drops only calls queued without the strong flag, so "strong" still runs and "single"
            // does not.
            dispatcher.ClearWeekCalls();
            Engine.Frame(0.02f);
            Assert.Equal(new[] { "fixed", "strong", "update", "late" }, events);

            events.Clear();
            dispatcher.AddSingleCall(single);
            Assert.True(dispatcher.RemoveSingleCall(single));
            Assert.False(dispatcher.RemoveSingleCall(single));
            Engine.LoadLevel(3);
            Engine.Pause(false);
            Engine.Quit();
            // LoadLevel raises the plain event before the indexed one, and Quit raises the quit
            // event and then a pause event with true.
            Assert.Equal(new[] { "loaded", "loaded 3", "paused False", "quit", "paused True" }, events);
            Assert.True(EventDispatcher.appQuitting);
        }
        finally
        {
            // Handlers left attached to the singleton would keep adding to this list during other
            // tests.
            dispatcher.OnUpdate -= update;
            dispatcher.OnLateUpdate -= late;
            dispatcher.OnFixedUpdate -= fixedUpdate;
            dispatcher.OnLevelLoaded -= loaded;
            dispatcher.OnLevelLoadedIndex -= loadedIndex;
            dispatcher.OnAppPaused -= paused;
            dispatcher.OnAppQuit -= quit;
        }
    }

    [Fact]
    public void TestEventDispatcherCountsWhileItsFailingCallIsLogged()
    {
        GameObject go = new GameObject("TestEventDispatcher");
        go.AddComponent<TestEventDispatcher>();
        using (LogCapture log = new LogCapture())
        {
            // With 101 frames the component's counter reaches 100 exactly once, and the range
            // accepts its failing call being logged on either 100 or all 101 frames.
            for (int i = 0; i < 101; ++i)
                Engine.Frame(0.02f);
            Assert.Equal(1, log.Count("[TestEventDispatcher] call counter: 100"));
            Assert.InRange(log.Count("System.Exception: real exception"), 100, 101);
        }
        // Clears any non-strong calls the component left queued so they do not run in other tests'
        // frames.
        SingletonBehaviour<EventDispatcher>.instance.ClearWeekCalls();
        GameObject.Destroy(go);
    }

    [Fact]
    public void TimerDelaysRepeatsRemovesAndDropsFailingCallbacks()
    {
        int delayed = 0, ticks = 0, failing = 0;
        Action delay = () => delayed++;
        Action tick = () => ticks++;
        Action fail = () => { failing++; throw new InvalidOperationException("timer"); };
        Timer timer = Timer.instance;
        timer.AddDelayCall(delay, 0.25f);
        timer.AddTickTimer(tick, 0.1f);
        timer.Add(fail, 0.1f);
        // The same callback cannot be added twice, and Assert.Throws requires exactly
        // System.Exception here, not a subclass.
        Assert.Throws<Exception>(() => timer.AddDelayCall(delay, 1f));

        using (LogCapture log = new LogCapture())
        {
            // Ten frames of 0.05 s make 0.5 s. In that time the 0.25 s delay fires once, the 0.1 s
            // tick fires about five times (the range allows float drift), and the failing callback
            // is logged and then dropped.
            for (int i = 0; i < 10; ++i)
                Engine.Frame(0.05f);
            Assert.Contains("System.InvalidOperationException: timer", log.text);
        }
        Assert.Equal(1, delayed);
        Assert.False(timer.HasCallback(delay));
        Assert.Equal(1, failing);
        Assert.False(timer.HasCallback(fail));
        Assert.InRange(ticks, 4, 5);

        Assert.True(timer.Remove(tick));
        Assert.False(timer.Remove(tick));
        int before = ticks;
        Engine.Frame(0.5f);
        Assert.Equal(before, ticks);
    }
}
