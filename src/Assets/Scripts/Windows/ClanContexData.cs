/*
 * Bundles a clan's data with an OnlyShow flag as one value.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Windows
{
  public struct ClanContexData
  {
    public ClanData Clan;
    public bool OnlyShow;
  }
}
