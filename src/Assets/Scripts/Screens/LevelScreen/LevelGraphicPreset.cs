/*
 * The look of a match's level (a league's or the tutorial's): the fog colour, the background
 * prefab the level screen spawns, and the weighted art it picks for the sky, ground, grass,
 * clouds, field lines and tribune.
 */
using Assets.Scripts.Core.Graphic;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    [CreateAssetMenu(fileName = "LevelGraphicPreset", menuName = "DorlaVia/Presets/Level Graphic Preset")]
    public class LevelGraphicPreset : ScriptableObject
    {
        public Color FogColor = Color.white;
        public GameObject BackgroundPrefab;
        public WeightedProbabilitySprite[] SkyProbabilitySprites;
        public WeightedProbabilityColor[] GroundProbabilityColors;
        public WeightedProbabilitySprite[] GrassProbabilitySprites;
        public WeightedProbabilityColor[] CloudProbabilityColors;
        public WeightedProbabilitySprite[] LinesProbabilitySprites;
        public WeightedProbabilitySprite[] TribuneProbabilitySprites;
    }
}
