/*
 * Converts chest, secondary and slot enums to and from strings for serialized storage. Undefined
 * is written as a fixed marker instead of its enum name. Parsing never throws: null, unknown or
 * out-of-range text all return Undefined.
 */
using System;
using Assets.Scripts.Playfab.Data;

namespace Assets.Scripts.Objects.Chests
{
public class ChestIDUtils
{
    /// <summary>
    /// Marker written for Undefined; reading it back returns Undefined through the
    /// ArgumentException branch unless an enum member has that exact name.
    /// </summary>
    public static String Undefined = "UNDEF";

    public static string ChestIDToString(ChestID chestID)
    {
        if (chestID == ChestID.Undefined)
        {
            return Undefined;
        }
        return chestID.ToString();
    }

    public static string ChestSecondaryIDToString(ChestSecondaryID chestSecondaryID)
    {
        if (chestSecondaryID == ChestSecondaryID.Undefined)
        {
            return Undefined;
        }
        return chestSecondaryID.ToString();
    }

    public static ChestID ChestStringToID(string chest)
    {
        try
        {
            // Enum.Parse here is case-sensitive and also accepts numeric text such as "3", even
            // when no member has that value.
            return (ChestID) Enum.Parse(typeof (ChestID), chest);
        }
        catch (ArgumentNullException)
        {
            return ChestID.Undefined;
        }
        catch (ArgumentException)
        {
            return ChestID.Undefined;
        }
        catch (OverflowException)
        {
            return ChestID.Undefined;
        }
    }

    public static ChestSecondaryID ChestSecondaryStringToID(string chestSecondary)
    {
        try
        {
            return (ChestSecondaryID)Enum.Parse(typeof(ChestSecondaryID), chestSecondary);
        }
        catch (ArgumentNullException)
        {
            return ChestSecondaryID.Undefined;
        }
        catch (ArgumentException)
        {
            return ChestSecondaryID.Undefined;
        }
        catch (OverflowException)
        {
            return ChestSecondaryID.Undefined;
        }
    }

    /// <summary>
    /// Applies the same fallback rule to slot names such as Slot1.
    /// </summary>
    public static ChestSlotID ChestSlotStringToID(string chest)
    {
        try
        {
            return (ChestSlotID) Enum.Parse(typeof (ChestSlotID), chest);
        }
        catch (ArgumentNullException)
        {
            return ChestSlotID.Undefined;
        }
        catch (ArgumentException)
        {
            return ChestSlotID.Undefined;
        }
        catch (OverflowException)
        {
            return ChestSlotID.Undefined;
        }
    }

}
}
