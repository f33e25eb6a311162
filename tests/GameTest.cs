// The base of every test: a blank engine (Host.Reset), the example's layout, fresh user data in a
// temporary data folder of the test's own, and standard output captured.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    protected readonly string Folder = Directory.CreateTempSubdirectory("tilt-maze-test-").FullName;
    protected readonly StringWriter Output = new StringWriter();
    private readonly TextWriter m_Console = Console.Out;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", Path.Combine(Folder, "data"));
        Environment.SetEnvironmentVariable("GAME_TEMPORARY_CACHE_PATH", Path.Combine(Folder, "cache"));
        Host.Reset();
        FreshUserData();
        Layout.Register();
        Console.SetOut(Output);
    }

    public void Dispose()
    {
        Console.SetOut(m_Console);
        Directory.Delete(Folder, true);
    }

    protected static string SavePath { get { return Path.Combine(Application.persistentDataPath, "persistent_user_data"); } }

    // UserDataUtil keeps its data in statics, as the game does for one run: a new start.
    protected static void FreshUserData()
    {
        Type t = typeof(UserDataUtil);
        t.GetField("userData", Any).SetValue(null, Activator.CreateInstance(t.GetNestedType("UserData", Any)));
        t.GetField("isLoaded", Any).SetValue(null, false);
    }

    protected static object Field(object target, string name)
    {
        Type type = target as Type ?? target.GetType();
        return type.GetField(name, Any).GetValue(target is Type ? null : target);
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Frame();
    }

    /// <summary>Boots from the Loading scene, as the example does, until Title has started.</summary>
    protected static void Boot()
    {
        SceneManager.LoadScene("Loading");
        Host.Run(2f);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Frames(2);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    protected static string Text(GameObject go, string path)
    {
        return go.transform.Find(path).GetComponent<UnityEngine.UI.Text>().text;
    }

    protected static string Loc(string key)
    {
        return SingletonManager.LocalizationManagerInstance.GetLocalizedValue(key);
    }
}
