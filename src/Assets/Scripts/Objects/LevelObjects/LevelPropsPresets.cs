using System;
using System.Collections.Generic;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.LevelObjects
{
    /// <summary>
    /// The prefab of each level prop; a match places the props its settings list.
    /// </summary>
    public class LevelPropsPresets : Singleton<LevelPropsPresets>
    {
        [Serializable]
        public class LevelObjectPreset
        {
            public LevelObjectID ID;
            public GameObject Prefab;
        }

        public List<LevelObjectPreset> Presets = new List<LevelObjectPreset>();

        /// <summary>
        /// IDs without a preset (None among them) place nothing; a null list places nothing.
        /// </summary>
        public void InstantiateLevelObjects(List<LevelObjectID> levelObjects)
        {
            if (levelObjects == null)
            {
                return;
            }
            foreach (var id in levelObjects)
            {
                var preset = Presets.Find(x => x.ID == id);
                if (preset != null && preset.Prefab != null)
                {
                    Instantiate(preset.Prefab);
                }
            }
        }
    }
}
