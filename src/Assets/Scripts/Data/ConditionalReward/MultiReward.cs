/*
 * A ScriptableObject asset, made from the editor's Create menu, that holds an ID, a SpecialID and
 * one three-level ConditionalReward tree.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Objects.LeveledCards;
using strange.extensions.signal.impl;
using UnityEngine;
using Random = System.Random;

namespace Assets.Scripts.Data.ConditionalReward
{
    /// <summary>
    /// Object that enables to get different prizes when something happen (when level is complete, or when opening a chest, etc.)
    /// </summary>
    [CreateAssetMenu(fileName = "MultiReward", menuName = "DorlaVia/Currency/Multi Reward")]
    public class MultiReward : ScriptableObject
    {
        public string ID;
        public string SpecialID;
        /// <summary>
        /// This is the top of the tree, and its leaf entries are ConditionalRewardBase items.
        /// </summary>
        public ConditionalRewardLevel3 ConditionalReward;
    }
}
