/*
 * Pairs a serialized season enum with its string form, refreshing the public Value string whenever
 * PresetID is assigned.
 */
using System;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    [Serializable]
    public class SeasonPresetID
    {        
        [SerializeField] 
        private SeasonIDs.ID _presetID;
        public string Value;
        
        public SeasonIDs.ID PresetID
        {
            get { return _presetID; }
            set
            {
                // Assigning None leaves Value holding whatever string it had before.
                _presetID = value;
                if (_presetID != SeasonIDs.ID.None)
                    Value = SeasonIDs.ToString(_presetID);
            }
        }

        /// <summary>
        /// Updates id to value in inspector - use it when dynamically loading presets to avoid error in console
        /// </summary>
        public void UpdateIDs()
        {
            // Self-assignment reruns the setter, so Value is rebuilt from the enum stored by
            // serialization.
            PresetID = PresetID;
        }
    }
}
