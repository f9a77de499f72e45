/*
 * Saved object holding the last loaded chat file, which WriteDefaults resets to null.
 */
using Assets.Scripts.Playfab;
using DorlaVia.Saving;

namespace Assets.Scripts.Data.Multiplayer.Clan
{
    public class GroupFileSO : ASaveObject
    {
        public FileData ChatFileLastLoaded;

        public override void WriteDefaults()
        {
            ChatFileLastLoaded = null;
        }
    }
}
