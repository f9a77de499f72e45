using System;
using System.IO;
using DorlaVia.View.Screen;
using DorlaVia.View.Window;
using Stubs.Engine;
using UnityEngine;

/// <summary>
/// A fresh world for one core test (its own data folder, a fresh engine) with the window manager and
/// the screen manager of the launch scene. Resources are the game's own plus the few screen and window
/// prefabs the core tests add (tests/Core/Resources).
/// </summary>
public sealed class CoreWorld : IDisposable
{
    private static string _resourcesRoot;

    private readonly TestWorld _world;

    public WindowManager Windows { get; }
    public ScreenManager Screens { get; }

    public CoreWorld()
    {
        _world = new TestWorld();
        EngineSettings.ResourcesPath = ResourcesRoot;
        // Listeners of window managers from earlier tests are gone with their objects.
        WindowDetail.WindowCloseRequest.RemoveAllListeners();

        var ui = new GameObject("UI");
        ui.SetActive(false);
        Windows = ui.AddComponent<WindowManager>();
        Windows.WindowDefinitions.AddRange(Resources.LoadAll<WindowDefinition>("WindowDefinitions"));
        ui.SetActive(true);

        Screens = new GameObject("ScreenManager").AddComponent<ScreenManager>();
        Engine.Frame();
    }

    public void Dispose()
    {
        _world.Dispose();
        EngineSettings.ResourcesPath = null;
    }

    /// <summary>
    /// A definition made in code for the window prefab Windows/id (for rules that need other settings
    /// than the shipped definition's).
    /// </summary>
    public WindowDefinition AddDefinition(string id, string prefabID, WindowPreloadSetting preloadSetting)
    {
        var definition = ScriptableObject.CreateInstance<WindowDefinition>();
        definition.ID = id;
        definition.PreloadSetting = preloadSetting;
        definition.Prefab = Resources.Load<GameObject>("Windows/" + prefabID);
        Windows.WindowDefinitions.Add(definition);
        return definition;
    }

    private static string ResourcesRoot
    {
        get
        {
            if (_resourcesRoot == null)
            {
                var repo = FindRepository();
                var root = Path.Combine(Path.GetTempPath(), "game-tests", "core-resources-" + Guid.NewGuid().ToString("N"));
                CopyTree(Path.Combine(repo, "src", "Assets", "Resources"), root);
                CopyTree(Path.Combine(repo, "tests", "Core", "Resources"), root);
                _resourcesRoot = root;
            }
            return _resourcesRoot;
        }
    }

    private static string FindRepository()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "src", "Assets", "Resources")))
        {
            dir = dir.Parent;
        }
        if (dir == null)
        {
            throw new DirectoryNotFoundException("The repository (the folder holding src/Assets/Resources) was not found.");
        }
        return dir.FullName;
    }

    private static void CopyTree(string from, string to)
    {
        if (!Directory.Exists(from))
        {
            return;
        }
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }
}
