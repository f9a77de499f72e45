// Stand-in engine internals (not an engine API): loading a scene from a plain JSON file, as the engine
// loads a scene asset. The file lists the scene's root objects in the order they wake:
//
//   { "name": "Launch",
//     "objects": [
//       { ...an object in the prefab form of ResourceStore (name, components with fields, children)... },
//       { "prefab": "Campaign/MultiplayerLeaguesManager", "name": "MultiplayerLeaguesManager" }
//     ] }
//
// A field naming an engine object may give "./A/B" (inside the same root), "/Root/A/B" (an object of
// another root of this scene) or a Resources path. A "prefab" entry is an instance of that Resources
// prefab placed in the scene. Loading is additive: objects already in the scene stay. Every object is
// built and put in the scene first (so FindObjectOfType sees all of them), then an optional hook runs
// (to fill what a scene would hold and the format does not, e.g. a list of assets), then the roots
// wake in order: Awake and OnEnable of each active component, depth first; Start comes with the next
// frame, before its first Update, as in the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs.Engine
{
    public static class SceneLoader
    {
        /// <summary>Loads the scene file; returns its root objects in order (prefab entries as their
        /// instances). beforeWake gets the built roots (without the prefab entries, which are instantiated
        /// in their turn while the scene wakes).</summary>
        public static List<GameObject> Load(string file, Action<IReadOnlyList<GameObject>> beforeWake = null)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            var entries = (json["objects"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            var built = ResourceStore.BuildScene(entries.Where(e => e["prefab"] == null).ToList());
            foreach (var root in built)
            {
                ResourceStore.PlaceInScene(root);
            }
            beforeWake?.Invoke(built);

            var result = new List<GameObject>();
            int next = 0;
            foreach (var entry in entries)
            {
                if (entry["prefab"] == null)
                {
                    var root = built[next++];
                    Lifecycle.RefreshActivation(root);
                    result.Add(root);
                    continue;
                }
                var path = (string)entry["prefab"];
                var prefab = Resources.Load<GameObject>(path);
                if (prefab == null)
                {
                    Debug.LogError("Scene '" + ((string)json["name"] ?? file) + "': no prefab '" + path + "' in Resources.");
                    continue;
                }
                var instance = Object.Instantiate(prefab);
                instance.name = (string)entry["name"] ?? prefab.name;
                result.Add(instance);
            }
            return result;
        }
    }
}
