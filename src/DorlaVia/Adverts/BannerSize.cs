/*
 * The banner sizes the ads managers ask for.
 */
namespace DorlaVia.Adverts
{
    public enum BannerSize
    {
        STANDARD
    }
}
