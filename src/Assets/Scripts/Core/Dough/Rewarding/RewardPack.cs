using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data.Offers;
using UnityEngine;

namespace Assets.Scripts.Core.Dough.Rewarding
{
    /// <summary>
    /// A special offer made in the editor: the rewards it sells and when it may be offered.
    /// OfferManager picks among its list of packs.
    /// </summary>
    [CreateAssetMenu(fileName = "RewardPack", menuName = "DorlaVia/Currency/Reward Pack")]
    public class RewardPack : ScriptableObject
    {
        /// <summary>
        /// Which title the offer window shows for the pack.
        /// </summary>
        public enum RewardPackType
        {
            SpecialOffer,
            StarterPack
        }

        public RewardPackType Type;

        /// <summary>
        /// The store product ID, which is also the ID of the catalog bundle that holds the
        /// server's amounts.
        /// </summary>
        public string ID;

        public Reward[] Rewards = new Reward[0];

        /// <summary>
        /// The pack is not offered before this many multiplayer matches, and is offered at
        /// exactly this many.
        /// </summary>
        public int ShowAfterMatchesPlayed;

        /// <summary>
        /// Otherwise the pack is offered only when all of these pass.
        /// </summary>
        public OfferCondition[] LevelConditions = new OfferCondition[0];

        /// <summary>
        /// All of these must pass as well.
        /// </summary>
        public OfferCondition[] OtherConditions = new OfferCondition[0];

        /// <summary>
        /// How many hours the offer stays on sale once shown.
        /// </summary>
        public int HourDuration = 24;

        /// <summary>
        /// The discount the offer window shows, in percent.
        /// </summary>
        public int PercentDiscount;

        /// <summary>
        /// The screen the game goes to after the pack is bought.
        /// </summary>
        public ScreenID AfterPurchaseReturn = ScreenID.Undefined;
    }
}
