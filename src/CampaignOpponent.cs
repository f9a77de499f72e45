/*
 * Declares a serializable record in the global namespace that names a character card by ID, with a
 * base level and a maximum count. It holds data only and has no logic.
 */
using UnityEngine;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Utils;
using Assets.Scripts.Data;
using DorlaVia.Utils;
using Assets.Scripts.Windows;
using I2.Loc;
using UnityEngine.UI;
using System;
using DorlaVia.View.Window;
using Assets.Scripts.Playfab.Data;

[Serializable]
public class CampaignOpponent
{
    public CharacterCardID ID;
    public int BaseLevel;
    public int MaxCount;
}
