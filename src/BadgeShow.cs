/*
 * Shows a clan badge made of a background colour, an optional pattern and an optional symbol, each
 * picked by index from the ClanFlagData arrays. The five indexes live in UsedIndexes and can be
 * packed into one int, two decimal digits per index, so a badge can be passed as a single number.
 * SetupFlagFromHash unpacks that number, and a negative number shows the no-clan image instead.
 * SetupFlag is the one place that maps indexes to sprites and colours, wrapping each index by its
 * array length.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.AuthenticationModels;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.UI;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Newtonsoft.Json;
using ScreenIDs = Assets.Scripts.Core.View.Screen.ScreenIDs;
using PlayerProfileViewConstraints = PlayFab.ClientModels.PlayerProfileViewConstraints;

/// <summary>
/// Class that ShowsBadge from Data
/// </summary>
public class BadgeShow : MonoBehaviour
{
    public Image Background;
    public Image Pattern;
    public Image Symbol;
    public Image NonClan;
    public Image Frame;

    public Assets.Scripts.Data.Multiplayer.Clan.ClanFlagData data;

    /// <summary>
    /// BGColor,Pattern,Pattern Color,Symbol, Symbol collor
    /// </summary>
    public int[] UsedIndexes = new int[5];

    [ContextMenu("Random")]
    public void SetupRandom()
    {
        // Integer Range excludes its upper bound, so each draw is a valid array index.
        int BGColor = UnityEngine.Random.Range(0, data.Colors.Length);
        int pattern = UnityEngine.Random.Range(0, data.Patterns.Length);
        int patternColor = UnityEngine.Random.Range(0, data.Colors.Length);
        int symbol = UnityEngine.Random.Range(0, data.Symbols.Length);
        int symbolColor = UnityEngine.Random.Range(0, data.Colors.Length);

        SetupFlag(BGColor, pattern, patternColor, symbol, symbolColor);
    }

    [ContextMenu("TestHash")]
    public void Hash()
    {

       // Packs the current indexes and unpacks them again, as an editor check that the round trip
       // leaves the badge unchanged.
       SetupFlagFromHash(GetHash());
    }

    public void SetupFlagFromHash(int hash)
    {
        if (hash < 0)
        {
            ShowBadge(false);
            return;
        }
        // All parts are enabled first, so SetupFlag can then hide a pattern or symbol whose sprite
        // entry is null.
        ShowBadge(true);

        for (int i = 0; i < UsedIndexes.Length; i++)
        {
            // Divides by 100^i and keeps the last two digits, so 1200070103 gives 3, 1, 7, 0 and
            // 12 for i from 0 to 4.
            var value = hash / Mathf.FloorToInt(Mathf.Pow(100, i));
            value = value - ((value / 100) * 100);
            UsedIndexes[i] = value;
        }

        SetupFlag();
    }

    /// <summary>
    /// Setup all sprites by seting the indexes
    /// </summary>
    public void SetupFlag(int BGColorIndex, int PatternIndex, int PatternColorIndex, int SymbolIndex, int SymbolColorIndex)
    {
        UsedIndexes[0] = BGColorIndex;
        UsedIndexes[1] = PatternIndex;
        UsedIndexes[2] = PatternColorIndex;
        UsedIndexes[3] = SymbolIndex;
        UsedIndexes[4] = SymbolColorIndex;
        SetupFlag();

    }

    /// <summary>
    /// Setup all sprites by values from UsedIndexes Array
    /// </summary>
    public void SetupFlag()
    {
        if (Background != null)
        {
            // The modulo wraps an out-of-range index, so 10 with eight colours picks colour 2.
            // Every array must be non-empty, or the modulo divides by zero.
            Background.color = data.Colors[UsedIndexes[0] % data.Colors.Length];
        }

        if (Pattern != null)
        {

            // A null entry in Patterns acts as a no-pattern choice and hides the image; Symbols
            // below work the same way.
            if (data.Patterns[UsedIndexes[1] % data.Patterns.Length] == null)
            {
                Pattern.gameObject.SetActive(false);

            }

            else
            {

                Pattern.gameObject.SetActive(true);
                Pattern.sprite = data.Patterns[UsedIndexes[1] % data.Patterns.Length];
            }

            // The colour is set even when the image is hidden.
            Pattern.color = data.Colors[UsedIndexes[2] % data.Colors.Length];
        }

        if (Symbol != null)
        {

            if (data.Symbols[UsedIndexes[3] % data.Symbols.Length] == null)
            {
                Symbol.gameObject.SetActive(false);

            }

            else
            {

                Symbol.gameObject.SetActive(true);
                Symbol.sprite = data.Symbols[UsedIndexes[3] % data.Symbols.Length];
            }

            Symbol.color = data.Colors[UsedIndexes[4] % data.Colors.Length];
        }
    }

    /// <summary>
    /// Computes hash value from all to index
    /// </summary>
    public int GetHash()
    {
        int hash = 0;

        for (int i = 0; i < UsedIndexes.Length; i++)
        {
            // Index i is multiplied by 100^i, so [3, 1, 7, 0, 12] gives 3 + 100 + 70000 + 0 +
            // 1200000000 = 1200070103. Only indexes 0 to 99 survive the round trip, and a last
            // index of 22 or more pushes the sum past the range of int.
            hash += Mathf.FloorToInt(UsedIndexes[i] * Mathf.Pow(100, i));
        }

        return hash;
    }

    public void ShowBadge(bool show)
    {
        // Unity's object truth test is used, so an unassigned or destroyed image is skipped.
        if(NonClan)
        {
            NonClan.gameObject.SetActive(!show);
        }

        if(Background)
        {
            Background.gameObject.SetActive(show);
        }

        if(Pattern)
        {
            Pattern.gameObject.SetActive(show);
        }

        if (Symbol)
        {
            Symbol.gameObject.SetActive(show);
        }

        if(Frame)
        {
            Frame.gameObject.SetActive(show);
        }
    }
}
