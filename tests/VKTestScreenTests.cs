/*
 * Drives the VK test screen through the fake Engine by clicking its buttons by caption and reading
 * the on-screen log. The first test checks which requests each button sends and which buttons
 * appear as the session state changes. The second checks that a screenshot which cannot be written
 * is logged and leaves the camera without a target texture.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityVKPluginNS;
using UnityVKPluginNS.Test;
using Xunit;

public class VKTestScreenTests
{
    /// <summary>
    /// Clicks a control by its caption and returns the on-screen log once the reply is in.
    /// </summary>
    private static string click(string text)
    {
        Engine.Click(text);
        Engine.Frame(0.02f);
        Engine.Frame(0.02f);
        // The log is taken to be the last control drawn.
        string[] controls = Engine.controls;
        return controls[controls.Length - 1];
    }

    [Fact]
    public void TesterClicksThroughTheScreen()
    {
        string screenshot = Path.Combine(Application.persistentDataPath, "testScreenshot.png");
        // A screenshot left over from an earlier run would otherwise satisfy the PNG checks below.
        File.Delete(screenshot);
        if (VKSdk.instance.isLoggedIn)
            VKSdk.instance.ForceLogout();
        GameObject go = new GameObject("VKTest");
        // Keeping the object inactive lets its fields be set before the component starts.
        go.SetActive(false);
        VKTest screen = go.AddComponent<VKTest>();
        screen.AppID = "5000000";
        screen.groupID = "88";
        screen.screenshotCamera = new GameObject("Camera").AddComponent<Camera>();
        go.SetActive(true);
        try
        {
            // The SDK stays initialized across tests, so "init" is clicked only while it is not
            // yet initialized.
            if (!VKSdk.instance.initialized)
                Assert.Contains("[OnInitComplete]\nsuccess: True", click("init"));
            Assert.Contains("[OnReceivedNewToken]", click("login"));
            // Buttons appear with state: "get" shows up only after user info is fetched, and "send
            // request" only after a friend is picked.
            Assert.DoesNotContain("get", Engine.controls);
            Assert.Contains("users.get", click("get user info"));
            Assert.Contains("delete app requests", Engine.controls);

            Assert.Contains("method = friends.get\n", click("get"));
            click("get app friends");
            Assert.Contains("method = friends.getAppUsers", click("get"));
            Assert.DoesNotContain("send request", Engine.controls);
            Assert.Contains("type: request", click("friends get list"));
            Assert.Contains("2002", Engine.controls);
            click("2002");
            Assert.Contains("user_id: 2002\n    text: Eager", click("send request"));
            click("get invite list");
            Assert.Contains("type: invite", click("friends get list"));
            Assert.Contains("user_id: 2001\n    type: invite", click("invite"));
            Assert.Contains("method = groups.join", click("group join"));
            Assert.Contains("json = \n1\nrequest\n[VKRequest]\nmethod = groups.isMember", click("group is member"));
            Assert.Contains("apps.deleteAppRequests", click("delete app requests"));

            Assert.Contains("[VKShareDialogResult]\npostID = ", click("save photo"));
            byte[] png = File.ReadAllBytes(screenshot);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
            // The PNG IHDR chunk stores width and height big-endian at bytes 16–19 and 20–23, so
            // the low two bytes give 1280×720.
            Assert.Equal(1280, png[18] << 8 | png[19]);
            Assert.Equal(720, png[22] << 8 | png[23]);

            string log = click("logout");
            Assert.EndsWith("call logout\n", log);
            Assert.Contains("login", Engine.controls);
            // The log keeps its last 15 messages.
            Assert.Equal(15, Regex.Matches(log, @"^\[[0-9.E-]+\]:", RegexOptions.Multiline).Count);
        }
        finally
        {
            Object.Destroy(go);
        }
    }

    [Fact]
    public void ScreenshotThatCannotBeWrittenIsLogged()
    {
        Camera camera = new GameObject("Camera").AddComponent<Camera>();
        using (LogCapture log = new LogCapture())
        {
            Assert.False(ScreenshotMaker.SaveScreenToFile(camera, Path.Combine(Application.persistentDataPath, "missing", "shot.png")));
            Assert.Contains("DirectoryNotFoundException", log.text);
        }
        // The camera's target texture is reset even when the write fails.
        Assert.Null(camera.targetTexture);
    }
}
