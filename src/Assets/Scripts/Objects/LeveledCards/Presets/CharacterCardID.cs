/*
 * Identifies each character card by name, with Undefined first; blank lines split the members into
 * groups without changing their implicit, consecutive numbering.
 */
using Assets.Scripts.Utils.I2Utils;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    public enum CharacterCardID
    {
        /// <summary>
        /// Undefined is 0, the value any unset field of this type holds, so it stands for no
        /// character.
        /// </summary>
        Undefined,

        Barnetta,
        Dzeko,
        Reyes,
        Min,
        Horvath,

        Higuain,
        Proto,
        Papadopulos,
        James,
        Mandzukic,
        Meyer,
        Mikel,
        Rajtoral,
        Kapetanos,
        Hosiner,
        Mitroglou,
        Pereira,
        Etoo,
        Vidal,
        Hubschmann,
        Boateng,

        Reus,
        Varela,
        Herrera,
        Samaras,
        Bolanos,
        Sneijder,
        Tevez,
        Hernandez,
        Honda,
        Gaitan,
        Rhijn,
        Giroud,
        Drogba,

        Xavi,
        Vela,
        Ayew,
        Cavani,
        Buffon,
        Rosicky,
        Streller,
        Lampard,
        Iniesta,
        Silva,
        Falcao,
        Mascherano,
        Puyol,
        Ignashevich,
        Blanco,
        Souza,

        Robben,
        Suarez,
        Maria,
        Ozil,
        Schweinsteiger,
        Kaka,
        Pirlo,
        Villa,
        Rooney,
        Neymar,
        Balotelli,
        Ribery,
        Zlatan,

        CRonaldo,
        Messi,

        Cech,
        Fellaini,
        Chipperfield,
        Donovan,
        Green,
        Nedved,
        Nakamura,
        Beasley,
        Persie,
        Modric,
        Ronaldinho,
        Carlos,
        Figo,
        Kahn,
        Zico,
        Ronaldo,
        Beckenbauer,
        Davids,
        Beckham,
        Raul,
        Zidane,
        Maradona,
        Pele,
        /// <summary>
        /// No member has an explicit value, so a new one belongs after the last to keep the numbers
        /// of existing members unchanged for data saved as integers.
        /// </summary>
        Mbappe
    }
}
