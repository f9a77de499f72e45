using static SurrenderedStart;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using UnityEngine;
using Xunit;

/// <summary>
/// The timed special offer's choice (OfferManager.GetNewActualOffer): a pack shows at exactly its number of played
/// matches, in list order, and never again once bought. No pack ships with the launch scene, so the example shows none.
/// </summary>
[Collection("Engine")]
public class SpecialOfferRuleTests
{
    [Fact]
    public void APackIsChosenAtItsMatchCountInListOrderAndNotOnceBought()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            RewardPack later = Pack("later", 2);
            RewardPack starter = Pack("starter", 1);
            RewardPack special = Pack("special", 1);
            OfferManager.Instance.SpecialOffers = new List<RewardPack> { later, starter, special };
            Assert.Equal(1, GlobalData.StatsData.MatchesPlayedMultiplayer);

            Assert.Same(starter, OfferManager.Instance.GetNewActualOffer());
            Assert.Same(starter, OfferManager.Instance.GetActualOffer());

            GlobalData.ApplicationData.BoughtOffersList.Add("starter");
            Assert.Same(special, OfferManager.Instance.GetNewActualOffer());

            GlobalData.StatsData.MatchesPlayedMultiplayer = 3;
            Assert.Null(OfferManager.Instance.GetNewActualOffer());
        }
    }

    private static RewardPack Pack(string id, int matches)
    {
        RewardPack pack = ScriptableObject.CreateInstance<RewardPack>();
        pack.ID = id;
        pack.ShowAfterMatchesPlayed = matches;
        return pack;
    }
}
