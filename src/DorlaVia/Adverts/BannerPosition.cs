/*
 * The screen edge a banner is shown at.
 */
namespace DorlaVia.Adverts
{
    public enum BannerPosition
    {
        TOP,
        BOTTOM
    }
}
