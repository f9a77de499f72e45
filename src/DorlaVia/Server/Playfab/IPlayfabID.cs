using UnityEngine;

namespace DorlaVia.Server.Playfab
{
    /// <summary>
    /// No constructor or initializer is shown for PlayfabID, so it holds null.
    /// </summary>
    public class IPlayfabID : MonoBehaviour
    {
        public string PlayfabID { get; }
    }
}
