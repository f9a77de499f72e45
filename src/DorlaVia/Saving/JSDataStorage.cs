using UnityEngine;

namespace DorlaVia.Saving
{
    /// <summary>
    /// Stores T as JSON through JsonUtility, so only fields JsonUtility serialises are kept.
    /// </summary>
    [System.Serializable]
    public class JSDataStorage<T> : ADataStorage where T : ASaveObject, new()
    {
        [SerializeField] protected T _saveObject;

        /// <summary>
        /// With suppressLoading the file is left unread and T starts from its defaults.
        /// </summary>
        public JSDataStorage(string uniqueSaveID, string kluc, bool suppressLoading = false) : base(uniqueSaveID, kluc)
        {
            if (!suppressLoading)
            {
                Load();
            }
            else
            {
                WriteDefaults();
            }

            // Subscribed after loading, so it attaches to whichever object loading or defaults
            // produced.
            _saveObject.AddSaveListener(OnSaveEvent);
            _saveObject.OnInitialized();
        }

        public T Data
        {
            get { return _saveObject; }
        }

        public override bool Save()
        {
            var data = JsonUtility.ToJson(_saveObject);
            SaveData(data);
            return true;
        }

        public sealed override void WriteDefaults()
        {
            if (_saveObject == null)
            {
                _saveObject = new T();
            }

            if (_saveObject != null)
            {
                _saveObject.WriteDefaults();
            }
        }

        private void OnSaveEvent()
        {
            Save();
        }

        /// <summary>
        /// With overrideExisting false, a new default T is built first. Fields missing from the
        /// JSON then take defaults, not their current values.
        /// </summary>
        protected override bool ParseData(string data, bool overrideExisting = true)
        {
            if (!overrideExisting && _saveObject != null)
            {
                _saveObject.RemoveSaveListener(OnSaveEvent);
                _saveObject = null;
            }
            
            if (_saveObject == null)
            {
                WriteDefaults();
            }

            JsonUtility.FromJsonOverwrite(data, _saveObject);
            return true;
        }

        ~JSDataStorage()
        {
            _saveObject.RemoveSaveListener(OnSaveEvent);
            _saveObject = null;
        }
    }
}
