using Assets.Scripts.Objects.LeveledCards.Equipment;
using System;

namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// Serializable so JSON data can fill the hat and accessory arrays.
    /// </summary>
    [Serializable]
    public class EquipmentDefinitions
    {
        public HatDefinition[] Hats;
        public AccessoryDefinition[] Accessories;
    }
}
