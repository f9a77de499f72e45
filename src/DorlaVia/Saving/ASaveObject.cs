using UnityEngine;

namespace DorlaVia.Saving
{
    /// <summary>
    /// The object holds the data, and its listeners do the actual writing.
    /// </summary>
    public abstract class ASaveObject : ISaveObject
    {
        private event System.Action SaveEvent;

        public void AddSaveListener(System.Action listener)
        {
            SaveEvent += listener;
        }

        public void RemoveSaveListener(System.Action listener)
        {
            SaveEvent -= listener;
        }

        /// <summary>
        /// Returns false when no listener is attached, so nothing was written.
        /// </summary>
        public bool Save()
        {
            if (SaveEvent != null)
            {
                SaveEvent();
                return true;
            }
            return false;
        }

        public abstract void WriteDefaults();

        public virtual void OnInitialized()
        {

        }
    }
}
