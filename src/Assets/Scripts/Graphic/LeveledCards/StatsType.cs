/*
 * Declares the stat kinds grouped as offensive, defensive, mechanical and status effect, plus a
 * serializable pairing of a stat with a GameObject so such mappings can be filled in through the
 * Unity inspector.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// Members have no explicit values and count up from None at 0; Unity saves enum fields as
    /// numbers, so inserting or reordering members shifts stored StatAndGO data.
    /// </summary>
    public enum StatsType
    {
        #region Offensive
        None,
        Damage,
        #endregion Offensive

        #region Defensive
        Armor,
        Shield,
        LifeDrain,
        Spike,
        #endregion Defensive

        #region Mechanical
        Initiative,
        AttackType,
        DefensePriority,
        AttacksNum,
        TauntBreak,
        IgnoreTaunt,
        StealthHunter,
        SplashAttack,
        AllAttack,
        NormalAttack,
        #endregion Mechanical

        #region Status Effect
        Stealth,
        Taunt,
        Poison,
        Stun,
        Health
        #endregion Status Effect
    }

    [Serializable]
    public struct StatAndGO
    {
        public StatsType Stat;
        public GameObject GameObject;
    }
}
