/*
 * Loads onboarding nerf settings from title data. On Awake it registers two manager signals: one
 * puts the OnboardingSettings key into the combined-info request, and the other later parses that
 * key's JSON into Settings. Instance points at the component that woke most recently.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    public class OnboardingPlayfab : PlayfabController
    {
        public static OnboardingPlayfab Instance;

        private static readonly string[] _titleIds = {"OnboardingSettings"};

        public OnboardingSettings Settings;

        private void Awake()
        {
            Instance = this;
            PlayfabManager.Instance.SignalGetCombinedData.AddListener(FillCombinedData);
            PlayfabManager.Instance.SignalParseTitleData.AddListener(SetTitleData);
        }

        private void FillCombinedData()
        {
            // This replaces the whole request params object, with empty user-data and statistic
            // lists, rather than adding to an existing one.
            PlayfabManager.Instance.InfoRequestParam = new PlayFab.ClientModels.GetPlayerCombinedInfoRequestParams()
            {
                TitleDataKeys = new List<string>(_titleIds),
                UserReadOnlyDataKeys = new List<string>(),
                PlayerStatisticNames = new List<string>(),
            };
        }

        private void SetTitleData(Dictionary<string, string> data)
        {
            // If the key is missing, Settings keeps its earlier value, which may be null.
            if (data.ContainsKey("OnboardingSettings"))
            {
                var jsonString = data["OnboardingSettings"];
                Settings = JsonUtility.FromJson<OnboardingSettings>(jsonString);
            }
        }

        public class OnboardingSettings
        {
            public float[] NerfMult;
            
            public int OnboardingMatchCount => NerfMult == null ? 1 : NerfMult.Length;

            /// <summary>
            /// A missing array or a match past its end gets multiplier 1. For example, NerfMult
            /// {0.5, 0.8} gives 0.5 for match 0, 0.8 for match 1 and 1 for match 2, with
            /// OnboardingMatchCount 2.
            /// </summary>
            public float GetNerfMult(int match)
            {
                if (NerfMult == null || match >= NerfMult.Length)
                    return 1;
                return NerfMult[match];
            }
        }
    }
}
