/*
 * Quick chat messages: emoticons take values 0 to 3 and text phrases 4 to 9, so each kind sits in
 * its own numeric range.
 */
using Assets.Scripts.Utils.I2Utils;

namespace Assets.Scripts.Screens.LevelScreen.Chat
{
    public enum ChatMessages
    {
        EmoticonThumbsUp,
        EmoticonAngry,
        EmoticonTears,
        EmoticonSmileTongue,

      TextGoodLuck,
      TextWellPlayed,
      TextWow,
      TextThanks,
      TextGoodGame,
      TextOops,
    }
}
