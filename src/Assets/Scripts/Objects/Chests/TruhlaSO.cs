/*
 * Holds four chest slots as Truhla fields numbered 1 to 4 and answers slot queries by checking
 * them in order. A slot counts as free when its ChestID is Undefined, whatever its secondary ID.
 * The constructor sets every slot to Undefined through the property setters and then calls
 * Initialize, which parses each slot's strings back. Lookups come in three forms (a 1-based index,
 * the Truhla object, or a ChestSlotID), and every search returns the lowest-numbered match.
 */
using System;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Objects.Chests;

using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Objects.Chests
{
[Serializable] 
public class TruhlaSO
{
    public Truhla Truhla1;
    public Truhla Truhla2;
    public Truhla Truhla3;
    public Truhla Truhla4;

    public TruhlaSO()
    {
        // The object initializer goes through the property setters, so each slot writes the
        // Undefined marker into its strings and dispatches its change signal.
        Truhla1 = new Truhla()
        {
                ChestID = ChestID.Undefined,
                ChestSecondaryID = ChestSecondaryID.Undefined
        };
        Truhla2 = new Truhla()
        {
            ChestID = ChestID.Undefined,
            ChestSecondaryID = ChestSecondaryID.Undefined
        };
        Truhla3 = new Truhla()
        {
                ChestID = ChestID.Undefined,
                ChestSecondaryID = ChestSecondaryID.Undefined
        };
        Truhla4 = new Truhla()
        {
                ChestID = ChestID.Undefined,
                ChestSecondaryID = ChestSecondaryID.Undefined
        };

        Truhla1.Initialize();
        Truhla2.Initialize();
        Truhla3.Initialize();
        Truhla4.Initialize();
    }

    /// <summary>
    /// Returns 1 to 4, or -1 when all four slots hold chests; with slots 1 and 2 occupied, it
    /// returns 3.
    /// </summary>
    public int GetIndexOfFreeSlot()
    {
        if (Truhla1.ChestID == ChestID.Undefined)
            return 1;
        if (Truhla2.ChestID == ChestID.Undefined)
            return 2;
        if (Truhla3.ChestID == ChestID.Undefined)
            return 3;
        if (Truhla4.ChestID == ChestID.Undefined)
            return 4;
        return -1;
    }

    /// <summary>
    /// True while the server's record of one of the four slots has its unlock timer running (only
    /// one chest unlocks at a time).
    /// </summary>
    public bool IsAnyChestOpening()
    {
        for (ChestSlotID slotID = ChestSlotID.Slot1; slotID <= ChestSlotID.Slot4; slotID++)
        {
            ChestSlotReward slotReward = ChestManager.Instance.GetSlotReward(slotID);
            if (slotReward != null && slotReward.IsRunning())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns -1 when all four slots are empty.
    /// </summary>
    public int GetIndexOfFirstOccupiedSlot()
    {
        if (Truhla1.ChestID != ChestID.Undefined)
            return 1;
        if (Truhla2.ChestID != ChestID.Undefined)
            return 2;
        if (Truhla3.ChestID != ChestID.Undefined)
            return 3;
        if (Truhla4.ChestID != ChestID.Undefined)
            return 4;
        return -1;
    }

    /// <summary>
    /// Indexes are 1-based; 0 or 5 logs an error and returns null, so callers must check the
    /// result.
    /// </summary>
    public Truhla GetTruhla(int index)
    {
        switch (index)
        {
                    case 1:
                        return Truhla1;
                    case 2:
                        return Truhla2;
                    case 3:
                        return Truhla3;
                    case 4:
                        return Truhla4;
                    default:
                        Debug.LogError("Truhla index of the range, do pice " + index);
                        return null;
        }
    }

    /// <summary>
    /// An out-of-range index does nothing and logs nothing. A valid index dispatches that slot's
    /// change signal once.
    /// </summary>
    public void ClearTruhlu(int index)
    {
        switch (index)
        {
                    case 1:
                        Truhla1.Set(ChestID.Undefined, ChestSecondaryID.Undefined);
                        break;
                    case 2:
                        Truhla2.Set(ChestID.Undefined, ChestSecondaryID.Undefined);
                        break;
                    case 3:
                        Truhla3.Set(ChestID.Undefined, ChestSecondaryID.Undefined);
                        break;
                    case 4:
                        Truhla4.Set(ChestID.Undefined, ChestSecondaryID.Undefined);
                        break;
        }

    }

    /// <summary>
    /// Same order as GetIndexOfFreeSlot but returns the slot itself, or null when all are full.
    /// </summary>
    public Truhla GetFreeSlot()
    {
        if (Truhla1.ChestID == ChestID.Undefined)
            return Truhla1;
        if (Truhla2.ChestID == ChestID.Undefined)
            return Truhla2;
        if (Truhla3.ChestID == ChestID.Undefined)
            return Truhla3;
        if (Truhla4.ChestID == ChestID.Undefined)
            return Truhla4;
        return null;
    }

    /// <summary>
    /// Same order again, returning ChestSlotID.Undefined when every slot is occupied.
    /// </summary>
    public ChestSlotID GetFreeChestSlot()
    {
        if (Truhla1.ChestID == ChestID.Undefined)
            return ChestSlotID.Slot1;
        if (Truhla2.ChestID == ChestID.Undefined)
            return ChestSlotID.Slot2;
        if (Truhla3.ChestID == ChestID.Undefined)
            return ChestSlotID.Slot3;
        if (Truhla4.ChestID == ChestID.Undefined)
            return ChestSlotID.Slot4;
        return ChestSlotID.Undefined;
    }

    /// <summary>
    /// Any other ID, including Undefined, returns null.
    /// </summary>
    public Truhla GetTruhlaBySlotID(ChestSlotID slotID)
    {
        if (slotID == ChestSlotID.Slot1)
            return Truhla1;
        if (slotID == ChestSlotID.Slot2)
            return Truhla2;
        if (slotID == ChestSlotID.Slot3)
            return Truhla3;
        if (slotID == ChestSlotID.Slot4)
            return Truhla4;
        return null;
    }
}

}
