using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Data.ConditionalReward
{
    /// <summary>
    /// A node of a reward tree. GenerateRewards appends what the node grants to the caller's
    /// lists. Probability is a percentage: the node's chance to pay out, and its weight when it
    /// is a child of an OR node.
    /// </summary>
    public interface IConditionalReward
    {
        float Probability { get; set; }

        void GenerateRewards(ref List<CurrencyAmount> currencyAmounts, ref List<CharacterCardAmount> cardAmounts, bool useProbability = true);
    }
}
