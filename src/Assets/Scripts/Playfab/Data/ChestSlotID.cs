namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// Chest slots as the server numbers them: Slot1 is 0, so a slot's 1-based number is its value
    /// plus one, and values below 4 are the four ordinary slots. Undefined (-1) asks the server to
    /// pick the first free slot.
    /// </summary>
    public enum ChestSlotID
    {
        Undefined = -1,
        Slot1 = 0,
        Slot2 = 1,
        Slot3 = 2,
        Slot4 = 3,
        /// <summary>
        /// The skull chest's own slot, outside the four ordinary slots.
        /// </summary>
        SkullSlot = 4
    }
}
