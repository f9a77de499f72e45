/*
 * Keeps a window open while PlayFab data resyncs. Opening reports the resync reason passed as
 * context, Start requests the resync, and the sync-done signal closes the window while it is
 * enabled.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Windows.Extensions;
using DorlaVia;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;

namespace Assets.Scripts.Windows
{
    public class ServerSyncWindowController : WindowControllerExtended
    {
        protected internal override void PrepareToOpenWindow(object context)
        {
            if (context != null)
            {
                PlayfabManager.DataResyncContext syncContext = (PlayfabManager.DataResyncContext)context;
                Singleton<PlayfabManager>.Instance.ReportDataResync(syncContext);
            }
        }

        private void Start()
        {
            // Start runs once per component instance, so reopening the same window does not
            // request another resync from here.
            Singleton<PlayfabManager>.Instance.ResyncData();
        }

        private void OnEnable()
        {
            Singleton<PlayfabManager>.Instance.SignalOnDataSyncDone.AddListener(OnDataSyncDone);
        }

        private void OnDisable()
        {
            Singleton<PlayfabManager>.Instance.SignalOnDataSyncDone.RemoveListener(OnDataSyncDone);
        }

        private void OnDataSyncDone()
        {
            CloseWindow();
        }
    }
}
