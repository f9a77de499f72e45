/*
 * One ad network's banners: one banner per screen edge, shown and hidden by position.
 */
namespace DorlaVia.Adverts
{
    public interface IBannerAds
    {
        bool IsLoaded(BannerPosition position);

        /// <summary>
        /// Shows the banner loaded for the position and returns true, or returns false when none is
        /// ready.
        /// </summary>
        bool ShowIfReady(BannerPosition position, BannerSize size = BannerSize.STANDARD);

        void Hide(BannerPosition position);
    }
}
