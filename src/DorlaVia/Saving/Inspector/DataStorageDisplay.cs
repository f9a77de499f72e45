using UnityEngine;

namespace DorlaVia.Saving.Inspector
{
    /// <summary>
    /// Empty component with no fields or behaviour of its own.
    /// </summary>
    [System.Serializable]
    public class DataStorageDisplay : MonoBehaviour
    {
    }
}
