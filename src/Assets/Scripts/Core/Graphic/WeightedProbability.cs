using System;
using UnityEngine;

namespace Assets.Scripts.Core.Graphic
{
    /// <summary>
    /// A sprite with the weight of its chance to be picked from a list.
    /// </summary>
    [Serializable]
    public class WeightedProbabilitySprite
    {
        public Sprite Sprite;
        public float Weight = 1f;

        /// <summary>
        /// A random entry, each as likely as its share of the weights; null for an empty list.
        /// </summary>
        public static WeightedProbabilitySprite PickSprite(WeightedProbabilitySprite[] sprites)
        {
            return WeightedPick.Pick(sprites, x => x.Weight);
        }

        public void ApplyToSpriteRenderer(SpriteRenderer renderer)
        {
            renderer.sprite = Sprite;
        }
    }

    /// <summary>
    /// A colour with the weight of its chance to be picked from a list.
    /// </summary>
    [Serializable]
    public class WeightedProbabilityColor
    {
        public Color Color = Color.white;
        public float Weight = 1f;

        public static WeightedProbabilityColor PickColor(WeightedProbabilityColor[] colors)
        {
            return WeightedPick.Pick(colors, x => x.Weight);
        }

        public void ApplyToSpriteRenderer(SpriteRenderer renderer)
        {
            renderer.color = Color;
        }
    }

    internal static class WeightedPick
    {
        public static T Pick<T>(T[] items, Func<T, float> weight) where T : class
        {
            if (items == null || items.Length == 0)
            {
                return null;
            }
            float total = 0f;
            foreach (var item in items)
            {
                total += weight(item);
            }
            float roll = UnityEngine.Random.Range(0f, total);
            foreach (var item in items)
            {
                roll -= weight(item);
                if (roll < 0f)
                {
                    return item;
                }
            }
            return items[items.Length - 1];
        }
    }
}
