/*
 * One chest slot, holding a chest ID and a secondary ID. The enum fields are not serialized; the
 * private ID and ID2 strings are. Every setter and Set overload rewrites the matching string and
 * dispatches OnChangedSignal. Initialize goes the other way, parsing the strings back into the
 * enums, so after the slot is loaded it must run before ChestID is read, or the enums keep their
 * default value.
 */
using System;
using strange.extensions.signal.impl;
using UnityEngine;
using TMPro;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Objects.Chests
{
[Serializable]
public class Truhla
{
    [SerializeField]
    private String ID;
    [SerializeField]
    private String ID2;
    /// <summary>
    /// Not serialized, so it is false on every newly loaded slot.
    /// </summary>
    [NonSerialized]
    public Boolean NewFlag = false;

    [NonSerialized] private ChestID _chestID;
    [NonSerialized] private ChestSecondaryID _chestSecondaryID;

    /// <summary>
    /// Each slot owns its own signal, created together with the object.
    /// </summary>
    private Signal<Truhla> _onChangedSignal = new Signal<Truhla>();

    public ChestID ChestID
    {
        get { return _chestID; }
        set
        {
            _chestID = value;
            ID = ChestIDUtils.ChestIDToString(value);
            _onChangedSignal.Dispatch(this);
        }
    }

    public ChestSecondaryID ChestSecondaryID
    {
        get { return _chestSecondaryID; }
        set
        {
            _chestSecondaryID = value;
            ID2 = ChestIDUtils.ChestSecondaryIDToString(value);
            _onChangedSignal.Dispatch(this);
        }
    }

    /// <summary>
    /// Changes only the primary ID, leaves the secondary ID as it was, and dispatches once.
    /// </summary>
    public void Set(ChestID chestID)
    {
        _chestID = chestID;
        ID = ChestIDUtils.ChestIDToString(chestID);
        _onChangedSignal.Dispatch(this);
    }

        /// <summary>
        /// Sets both IDs and dispatches once, whereas assigning the two properties one after the
        /// other dispatches twice.
        /// </summary>
        public void Set(ChestID chestID, ChestSecondaryID chestSecondaryID)
        {
            _chestID = chestID;
            ID = ChestIDUtils.ChestIDToString(chestID);
            _chestSecondaryID = chestSecondaryID;
            ID2 = ChestIDUtils.ChestSecondaryIDToString(chestSecondaryID);
             _onChangedSignal.Dispatch(this);
     }

    public void Initialize()
    {
        // Null or unparsable strings become Undefined; no change signal is dispatched here.
        _chestID = ChestIDUtils.ChestStringToID(ID);
        _chestSecondaryID = ChestIDUtils.ChestSecondaryStringToID(ID2);
    }

    public Signal<Truhla> OnChangedSignal
    {
        get
        {
            return _onChangedSignal;
        }
    }
}

}
