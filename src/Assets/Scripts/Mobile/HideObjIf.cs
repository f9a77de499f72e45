/*
 * Each time the object is enabled, four inspector lists are switched from the PlayFab manager's
 * premium and big-payer flags. Show lists turn on when their flag is true, and Hide lists turn on
 * when it is false.
 */
using UnityEngine;

namespace Assets.Scripts.Mobile
{
    public class HideObjIf : MonoBehaviour
    {
        public GameObject[] IsPremiumHide;
        public GameObject[] IsPremiumShow;
        public GameObject[] IsBigPayerHide;
        public GameObject[] IsBigPayerShow;


        private void OnEnable()
        {
            SetOnAllActive(IsPremiumShow, DorlaVia.Utils.Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.IsPremiumUser);
            SetOnAllActive(IsPremiumHide, !DorlaVia.Utils.Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.IsPremiumUser);
            SetOnAllActive(IsBigPayerHide, !DorlaVia.Utils.Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.IsBigPayer);
            SetOnAllActive(IsBigPayerShow, DorlaVia.Utils.Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.IsBigPayer);
        }

        private void SetOnAllActive(GameObject[] objs, bool Active)
        {
            // A null array or a null entry is skipped, so unfilled inspector slots cause no error.
            if(objs != null)
                for (int i = 0; i < objs.Length; i++)
                    if (objs[i] != null)
                        objs[i].SetActive(Active);
        }
    }
}
