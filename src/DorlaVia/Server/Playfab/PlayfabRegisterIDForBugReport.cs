using UnityEngine;

namespace DorlaVia.Server.Playfab
{
    /// <summary>
    /// Empty component with no fields or behaviour of its own.
    /// </summary>
    public class PlayfabRegisterIDForBugReport : MonoBehaviour { }
}
