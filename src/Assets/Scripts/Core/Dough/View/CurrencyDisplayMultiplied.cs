using static Assets.Scripts.Data.GlobalData;

namespace Assets.Scripts.Core.Dough.View
{
    /// <summary>
    /// Shows coins as they will be paid: the amount times the player's current coin multiplier,
    /// so 50 with a multiplier of 2 reads 100. Amount keeps the figure before multiplying, and
    /// other currencies are shown as they are.
    /// </summary>
    public class CurrencyDisplayMultiplied : CurrencyDisplay
    {
        protected override string FormatAmount(long amount)
        {
            if (CurrentCurrencyID == CurrencyID.Coins && ApplicationData.CoinsMultiplier > 1)
            {
                amount *= ApplicationData.CoinsMultiplier;
            }
            return base.FormatAmount(amount);
        }
    }
}
