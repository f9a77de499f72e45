/*
 * Fills a chest reward card from a Chest asset, in either an available or an unavailable layout.
 * It turns on one layout's root object, turns off the other, and copies the closed icon and the
 * colors into that layout's images. Only the available layout gets the localized chest name and
 * its color. Background, ribbon and localize references are optional; the chest images and both
 * root objects are required.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace Assets.Scripts.Objects.Chests
{
public class ChestRewardCard : MonoBehaviour
{
    [Header("Available")]
    public GameObject AvailableGO;
    public Image AChestImage;
    public Image AChestBkgImage;
    public Image AChestRibbonImage;
    public Localize AvailableLocalize;

    [Header("NotAvailable")]
    public GameObject NotAvailableGO;
    public Image NAChestImage;
    public Image NAChestBkgImage;
    public Image NAChestRibbonImage;

    public void Setup(bool available, Chest chest)
    {
        if (available)
        {
            AvailableGO.SetActive(true);
            NotAvailableGO.SetActive(false);

            AChestImage.sprite = chest.ChestClosedIcon;

            if (AChestBkgImage != null)
                AChestBkgImage.color = chest.BackgroundColor;
            if (AChestRibbonImage != null)
                AChestRibbonImage.color = chest.RibbonColor;
            if (AvailableLocalize != null)
            {
                // The term is assigned before the color is applied to the TextMeshProUGUI on the
                // same object.
                AvailableLocalize.Term = chest.NameTerm.Term;
                chest.NameTerm.UpdateColor(AvailableLocalize.GetComponent<TextMeshProUGUI>());
            }
        }
        else
        {
            AvailableGO.SetActive(false);
            NotAvailableGO.SetActive(true);

            NAChestImage.sprite = chest.ChestClosedIcon;

            if (NAChestBkgImage != null)
                NAChestBkgImage.color = chest.BackgroundColor;
            if (NAChestRibbonImage != null)
                NAChestRibbonImage.color = chest.RibbonColor;
        }
    }
}
}
