using System;
using System.Collections.Generic;
using UnityEngine;
using Utils.Behaviours;
using Xunit;

public class ResourceThing : ResourceSingletonBehaviour<ResourceThing>
{
    public int value;
}

public class SceneThing : SingleSceneBehaviour<SceneThing>
{
}

public class OrderedUpdater : StateUpdater
{
    /// <summary>
    /// Shared by every OrderedUpdater and across tests, so the test that reads it clears it first.
    /// </summary>
    public static List<int> calls = new List<int>();

    protected override void OnUpdateState()
    {
        // Records the updater's order so the test can see the sequence of calls.
        calls.Add(order);
    }
}

public class BehaviourTests
{
    [Fact]
    public void SingletonBehaviourCreatesOnceAndDropsCopies()
    {
        // The first access creates an object named after the type, and later accesses return the
        // same one.
        EventDispatcher dispatcher = SingletonBehaviour<EventDispatcher>.instance;
        Assert.Same(dispatcher, SingletonBehaviour<EventDispatcher>.instance);
        Assert.Equal("EventDispatcher", dispatcher.name);

        GameObject copy = new GameObject("copy");
        // A second EventDispatcher gets its own GameObject destroyed, leaving the first as the
        // instance, which is also kept across a level load.
        copy.AddComponent<EventDispatcher>();
        Assert.True(copy == null);
        Assert.Same(dispatcher, SingletonBehaviour<EventDispatcher>.instance);

        Engine.LoadLevel(0);
        Assert.True(dispatcher != null);
        Assert.Same(dispatcher, SingletonBehaviour<EventDispatcher>.instance);
    }

    [Fact]
    public void ResourceSingletonInstantiatesItsPrefab()
    {
        GameObject prefab = new GameObject("prefab");
        // The prefab is registered under the type's name. instance clones it, so the copy keeps
        // value 7 but takes the type name and is the only ResourceThing found.
        Engine.AddResource("ResourceThing", prefab);
        prefab.AddComponent<ResourceThing>().value = 7;

        ResourceThing thing = ResourceThing.instance;
        Assert.NotSame(prefab.GetComponent<ResourceThing>(), thing);
        Assert.Equal(7, thing.value);
        Assert.Equal("ResourceThing", thing.name);
        Assert.Same(thing, ResourceThing.instance);
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(ResourceThing)));
    }

    [Fact]
    public void SingleSceneBehaviourKeepsTheLastAwakeUntilDestroyed()
    {
        GameObject first = new GameObject("first");
        // The instance is the last one to awake. Destroying it clears the instance instead of
        // falling back to first, which stays alive.
        first.AddComponent<SceneThing>();
        GameObject second = new GameObject("second");
        SceneThing last = second.AddComponent<SceneThing>();
        Assert.Same(last, SceneThing.instance);
        Assert.True(first != null);
        GameObject.Destroy(second);
        Assert.Null(SceneThing.instance);
        GameObject.Destroy(first);
    }

    [Fact]
    public void NotDestroyedSurvivesLoadLevel()
    {
        GameObject kept = new GameObject("kept");
        kept.AddComponent<NotDestroyed>();
        GameObject child = new GameObject("child");
        child.transform.parent = kept.transform;
        GameObject dropped = new GameObject("dropped");
        // NotDestroyed removes itself once it has marked its object, yet that object and its child
        // survive the level load while unmarked objects do not.
        Assert.Null(kept.GetComponent<NotDestroyed>());

        Engine.LoadLevel(2);
        Assert.True(kept != null);
        Assert.True(child != null);
        Assert.True(dropped == null);
        GameObject.Destroy(kept);
    }

    [Fact]
    public void GameObjectActivatorWakesAndActivatesOnce()
    {
        GameObject target = new GameObject("target");
        target.SetActive(false);
        GameObject holder = new GameObject("holder");
        holder.SetActive(false);
        // Nothing happens while the holder is inactive. On activation, the null entry is passed
        // over, the target is activated, and the component removes itself.
        holder.AddComponent<GameObjectActivator>().ObjectsToActivate = new[] { target, null };
        Assert.False(target.activeSelf);

        holder.SetActive(true);
        Assert.True(target.activeSelf);
        Assert.Null(holder.GetComponent<GameObjectActivator>());
        GameObject.Destroy(holder);
        GameObject.Destroy(target);
    }

    [Fact]
    public void GameObjectDisablerRevertsToTheSavedState()
    {
        GameObject go = new GameObject("disabled");
        // Apply deactivates and Revert restores the state saved at construction (active).
        // UpdateValue saves the current state again, so afterwards Revert gives inactive even
        // though the object was reactivated.
        GameObjectDisabler disabler = new GameObjectDisabler(go);
        disabler.Apply();
        Assert.False(go.activeSelf);
        disabler.Revert();
        Assert.True(go.activeSelf);

        go.SetActive(false);
        disabler.UpdateValue();
        go.SetActive(true);
        disabler.Revert();
        Assert.False(go.activeSelf);
        GameObject.Destroy(go);
    }

    [Fact]
    public void ClickDispatcherCallsBackOnClick()
    {
        GameObject button = new GameObject("button");
        ClickDispatcher dispatcher = button.AddComponent<ClickDispatcher>();
        // Adding ClickDispatcher brings a Collider. An OnClick with no callback set does nothing,
        // so only the second click counts.
        Assert.NotNull(button.GetComponent<Collider>());
        int clicks = 0;
        button.SendMessage("OnClick");
        dispatcher.ClickCallback = () => clicks++;
        button.SendMessage("OnClick");
        Assert.Equal(1, clicks);
        GameObject.Destroy(button);
    }

    [Fact]
    public void LastCameraEndsAboveTheOthers()
    {
        Engine.LoadLevel(0);
        new GameObject("cam1").AddComponent<Camera>().depth = 3;
        new GameObject("cam2").AddComponent<Camera>().depth = -1;
        GameObject last = new GameObject("last");
        LastCamera lastCamera = last.AddComponent<LastCamera>();
        // After a frame the camera sits one above the highest other depth, 3 + 1 = 4, and the
        // component disables itself. So cam3, added later, does not move it, and the object is not
        // kept across a level load.
        Engine.Frame(0.02f);
        Assert.Equal(4, last.GetComponent<Camera>().depth);
        Assert.False(lastCamera.enabled);

        new GameObject("cam3").AddComponent<Camera>().depth = 10;
        Engine.LoadLevel(1);
        Assert.True(last == null);
    }

    [Fact]
    public void StateUpdaterRunsPriorityCallsInOrderNextFrame()
    {
        OrderedUpdater.calls.Clear();
        GameObject go = new GameObject("updaters");
        OrderedUpdater[] updaters = new OrderedUpdater[3];
        int[] orders = { 3, 1, 2 };
        for (int i = 0; i < 3; ++i)
        {
            updaters[i] = go.AddComponent<OrderedUpdater>();
            updaters[i].order = orders[i];
            // UpdateState(true) queues a call for the next frame, while UpdateState() runs at
            // once, so calls holds only 3.
            updaters[i].UpdateState(true);
        }
        updaters[0].UpdateState();
        Assert.Equal(new[] { 3 }, OrderedUpdater.calls);

        // The frame runs the queued calls sorted by order, 1, 2, 3, after the immediate 3. Nothing
        // stays queued, so a second frame adds nothing.
        Engine.Frame(0.02f);
        Assert.Equal(new[] { 3, 1, 2, 3 }, OrderedUpdater.calls);
        Engine.Frame(0.02f);
        Assert.Equal(4, OrderedUpdater.calls.Count);
        GameObject.Destroy(go);
    }
}
