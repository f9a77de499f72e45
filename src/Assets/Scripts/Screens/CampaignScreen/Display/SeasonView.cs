/*
 * The page of one season on the campaign screen: the object the season's match nodes and
 * requirement display sit on, laid out side by side with the other pages by CampaignAlignment.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    [RequireComponent(typeof(RectTransform))]
    public class SeasonView : MonoBehaviour
    {
    }
}
