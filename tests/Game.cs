using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using GameServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helper: a fresh engine, statics and UI root per test, as the host builds it.
/// </summary>
public static class Game
{
    public static GameObject Root;
    public static List<string> Logs = new List<string>();
    /// <summary>The server stand-in of the current test, in-process on a free port.</summary>
    public static GameServerHost Server;

    /// <summary>Each test's saved data lives in its own folder under this one, removed at exit.</summary>
    static readonly string DataRoot = MakeDataRoot();

    static string MakeDataRoot()
    {
        string root = Path.Combine(Path.GetTempPath(), "gametest-" + Environment.ProcessId);
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(root, true); } catch (IOException) { } };
        return root;
    }

    /// <summary>A new run; data is the saved-data folder of an earlier one, else a new folder.</summary>
    public static GameObject Start(bool loading = false, bool server = true, string data = null)
    {
        Server?.Stop();
        Server = null;
        if (server)
        {
            Server = new GameServerHost(GameServerHost.FreePort());
            Server.Start();
        }
        Jump.Const.Constant.base_url = server ? Server.Url : "http://127.0.0.1:" + GameServerHost.FreePort() + "/";
        Engine.Reset();
        // The same world every run: the device language and the random sequence.
        Environment.SetEnvironmentVariable("GAME_LANGUAGE", null);
        UnityEngine.Random.InitState(1);
        ClearStatics();
        Logs.Clear();
        Engine.LogHandler = Logs.Add;
        Engine.PersistentDataPath = data ?? Path.Combine(DataRoot, Guid.NewGuid().ToString("N"));
        Root = loading ? Boot.Start() : Boot.CreateRoot();
        return Root;
    }

    /// <summary>Empties the game's static state (event listeners, singletons) between tests.</summary>
    static void ClearStatics()
    {
        ((IDictionary)typeof(EventCenter).GetField("m_EventTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        foreach (Type type in typeof(EventCenter).Assembly.GetTypes())
        {
            Type b = type.BaseType;
            if (b != null && b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Singleton<>))
                b.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        typeof(ResourcesMgr).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public static void Run(float seconds) => Engine.Run(seconds);

    public static GameObject Find(string path)
    {
        Transform t = Root.transform.Find(path);
        Assert.True(t != null, "no object " + path);
        return t.gameObject;
    }

    public static bool Active(string path)
    {
        Transform t = Root.transform.Find(path);
        return t != null && t.gameObject.activeInHierarchy;
    }

    public static void Click(string path, float then = 0.2f)
    {
        GameObject go = Find(path);
        Assert.True(go.activeInHierarchy, path + " is not active");
        Engine.Click(go);
        Run(then);
    }

    /// <summary>
    /// From the hub: story level 1 won five times, which brings a new player to level 3 (the
    /// level-2 card closed on the way); back to the hub with the level-3 card closed, unless back is false.
    /// </summary>
    public static void PlayToLevelThree(bool back = true)
    {
        Click("Main_Panel/LevelView/Content/1", 0.5f);
        for (int i = 0; i < 3; i++)
            Click("War_Panel/Talk_ALL");
        for (int win = 1; win <= 5; win++)
        {
            if (win > 1)
                Click("GameResults_Panel/Replay", 0.5f);
            Click("War_Panel/StoryPlay/MayUI/15", 0.05f);
            Click("War_Panel/StoryPlay/MayUI/22", 2);
            Click("War_Panel/StoryPlay/MayUI/24", 2);
            if (win == 2 || win == 5 && back)
                Click("LevelUp_PopUp/Kuang/BG", 0.5f);
        }
        Assert.Equal(3, Global_Data.Instance.level);
        if (back)
            Click("GameResults_Panel/Back", 0.5f);
    }

    public static string Text(string path) => Find(path).GetComponent<Text>().text;

    public static void NoErrors() => Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
}
