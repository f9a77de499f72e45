/*
 * Pairs a perk card with the power controller that carries out its effect; being serializable,
 * Unity can store and edit such pairs as fields on other components.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.LevelManager;
using Assets.Scripts.Managers;
using Assets.Scripts.Managers.ServiceLocator.Services;
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.LeveledCards.Player;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers
{
    [Serializable]
    public class PowerControllerWithCard
    {
        public PerkCard PerkCard;
        public APowerController PowerController;
    }
}
