// The host's part: what Unity itself does for the scripts. It builds a small scene, runs frames
// on the stand-in engine in stubs/, loads a level, pauses and quits.
using UnityEngine;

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

        Engine.LoadLevel(1);
        Engine.Pause(true);
        Engine.Quit();
    }
}
