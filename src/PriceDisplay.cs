using Assets.Scripts.Core.Dough;
using UnityEngine;
using TMPro;


public class PriceDisplay : MonoBehaviour
{
    public PriceNames PriceName;
    public TextMeshProUGUI PriceDisplayText;

    void Awake()
    {
        if (PriceDisplayText == null)
        {
            return;
        }
        // The price is read once in Awake; later price changes are not shown.
        PriceDisplayText.text = Currency.GetPrice(PriceName).Value.ToString();
    }

    void Update()
    {

    }
}
