/*
 * Pairs a serialized match enum with its string form, refreshing the public Value string whenever
 * PresetID is assigned.
 */
using System;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    [Serializable]
    public class CampaignMatchPresetID
    {
        [SerializeField]
        private CampaignMatchIDs.ID _presetID;
        public string Value;

        public CampaignMatchIDs.ID PresetID
        {
            get { return _presetID; }
            set
            {
                // Assigning None leaves Value holding whatever string it had before.
                _presetID = value;
                if (_presetID != CampaignMatchIDs.ID.None)
                    Value = CampaignMatchIDs.ToString(_presetID);
            }
        }

        /// <summary>
        /// Updates id to value in inspector - use it when dynamically loading presets
        /// </summary>
        public void UpdateIDs()
        {
            PresetID = PresetID;
        }
    }
}
