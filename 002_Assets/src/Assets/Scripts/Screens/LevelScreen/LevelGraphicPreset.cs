/*
 * The look of a match's level (a league's or the tutorial's): the fog colour and the background
 * prefab the level screen spawns. The weighted art picks of the level screen belong here too once
 * the level screen's picker types exist.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    [CreateAssetMenu(fileName = "LevelGraphicPreset", menuName = "DorlaVia/Presets/Level Graphic Preset")]
    public class LevelGraphicPreset : ScriptableObject
    {
        public Color FogColor = Color.white;
        public GameObject BackgroundPrefab;
    }
}
