using System;
using System.Collections.Generic;
using System.IO;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using Stubs.Engine;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Plays the engine loading the game's scenes. The launch scene (Scenes/Launch.scene.json: the
    /// launch objects in the order they wake) is loaded first, with the window manager's list of window
    /// definitions filled from Resources/WindowDefinitions as the scene would hold it. Once the server
    /// layer reports that everything is loaded, the next scene (Scenes/FirstScreen.scene.json, the first
    /// screen's initialization) is loaded on the following frame, as a scene load would complete.
    /// </summary>
    public sealed class Launcher
    {
        public const string LaunchSceneFile = "Launch.scene.json";
        public const string FirstScreenSceneFile = "FirstScreen.scene.json";
        public const string WindowDefinitionsFolder = "WindowDefinitions";

        /// <summary>The layers of the project's physics settings: players, and the goals' score triggers.</summary>
        public const int PlayerLayer = 8;
        public const int GoalTriggerLayer = 10;

        private bool _firstScreenRequested;

        /// <summary>The folder of the scene files (beside the program).</summary>
        public static string ScenesFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Scenes"); }
        }

        /// <summary>The launch scene's root objects, in wake order.</summary>
        public List<GameObject> LaunchObjects { get; private set; }

        /// <summary>True once the first screen's scene has been loaded.</summary>
        public bool FirstScreenLoaded { get; private set; }

        /// <summary>Raised after the first screen's scene has been loaded.</summary>
        public event Action FirstScreenSceneLoaded;

        /// <summary>
        /// Loads the launch scene: its objects wake now (Awake, OnEnable); they start with the next frame.
        /// </summary>
        public void Start()
        {
            // The project's layer collision matrix: a goal's score trigger takes the ball, not the players.
            Physics2D.IgnoreLayerCollision(PlayerLayer, GoalTriggerLayer);
            LaunchObjects = SceneLoader.Load(Path.Combine(ScenesFolder, LaunchSceneFile), FillSceneLists);
            PlayfabManager manager = PlayfabManager.Instance;
            if (manager != null)
            {
                manager.SignalOnEverythingLoaded.AddListener(OnEverythingLoaded);
            }
        }

        /// <summary>
        /// What the launch scene holds beyond the scene file: the window manager's list of every window
        /// definition.
        /// </summary>
        private static void FillSceneLists(IReadOnlyList<GameObject> roots)
        {
            WindowDefinition[] definitions = Resources.LoadAll<WindowDefinition>(WindowDefinitionsFolder);
            foreach (GameObject root in roots)
            {
                foreach (WindowManager windowManager in root.GetComponentsInChildren<WindowManager>(true))
                {
                    windowManager.WindowDefinitions.AddRange(definitions);
                }
            }
        }

        private void OnEverythingLoaded()
        {
            if (_firstScreenRequested)
            {
                return;
            }
            _firstScreenRequested = true;
            FrameQueue.Post(LoadFirstScreen);
        }

        private void LoadFirstScreen()
        {
            SceneLoader.Load(Path.Combine(ScenesFolder, FirstScreenSceneFile));
            FirstScreenLoaded = true;
            FirstScreenSceneLoaded?.Invoke();
        }
    }
}
