using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Core.Ads;
using DorlaVia;
using DorlaVia.Data;
using DorlaVia.Server.Playfab;
using DorlaVia.Server.Staging;
using DorlaVia.Utils;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// Reads the onboarding difficulty multipliers from the "OnboardingSettings" title data key.
    /// </summary>
    public class OnboardingPlayfab : PlayfabController
    {
        public static OnboardingPlayfab Instance;

        public OnboardingSettings Settings;

        private static string[] _titleIds = new[]
        {
            "OnboardingSettings",
        };

        private void Awake()
        {
            Instance = this;
            Singleton<PlayfabManager>.Instance.SignalGetCombinedData.AddListener(FillCombinedData);
            Singleton<PlayfabManager>.Instance.SignalParseTitleData.AddListener(SetTitleData);
        }

        private void FillCombinedData()
        {
            // Assigns a whole new request, so it holds only the OnboardingSettings title key and
            // empty lists.
            Singleton<PlayfabManager>.Instance.InfoRequestParam = new GetPlayerCombinedInfoRequestParams()
            {
                TitleDataKeys = new List<string>(_titleIds),
                UserReadOnlyDataKeys = new List<string>(),
                PlayerStatisticNames = new List<string>(),
            };
        }

        private void SetTitleData(Dictionary<string, string> data)
        {
            // If the key is absent, Settings keeps its previous value, which is null before any
            // load.
            if (data.ContainsKey("OnboardingSettings"))
            {
                var json = data["OnboardingSettings"];
                Settings = JsonUtility.FromJson<OnboardingSettings>(json);
            }
        }

        public class OnboardingSettings
        {
            /// <summary>
            /// Equals the array length, or 1 when NerfMult is null. An empty array gives 0.
            /// </summary>
            public int OnboardingMatchCount { get { var c = NerfMult != null ? NerfMult.Length : 1; return c; } }

            public float[] NerfMult;

            /// <summary>
            /// match must not be negative. Example: with NerfMult [0.5, 0.8], match 0 gives 0.5 and
            /// match 2 gives 1.
            /// </summary>
            public float GetNerfMult(int match)
            {
                if (NerfMult == null) return 1;
                if (match >= NerfMult.Length) return 1;
                return NerfMult[match];        
            }
        }
    }
}
