/*
 * Defines a chest reward asset that can be created from the editor menu. It extends MultiReward
 * with two IDs, an unlock time, closed and opened icons, card colors and a localized name term
 * that ChestRewardCard reads.
 */
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.I2Utils;
using I2.Loc;
using DorlaVia.ExtensionMethods;
using DorlaVia.Utils;
using UnityEngine;
using TMPro;

namespace Assets.Scripts.Objects.Chests
{
[CreateAssetMenu(fileName = "MultiCurrency", menuName = "DorlaVia/Currency/Chest")]
public class Chest : MultiReward
{
    /// <summary>
    /// Together with SecondaryID, this forms the same pair that ChestFullID and Truhla store.
    /// </summary>
    public ChestID ChestID;
    public ChestSecondaryID SecondaryID;
    public int UnlockSeconds = 10;
    public Sprite ChestClosedIcon;
    public Sprite ChestOpenedIcon;

    public Color BackgroundColor = Color.white;
    public Color RibbonColor = Color.white;

    public I2ColoredTermSelector NameTerm;
}
}
