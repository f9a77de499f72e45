/*
 * One weighted entry in a random chest table, naming the chest it grants.
 */
using System;

namespace Assets.Scripts.Objects.Chests
{
    [Serializable]
    public class ChestProbability
    {
        public float Weight;
        public ChestID ChestID;
        public ChestSecondaryID ChestSecondaryID;
    }
}
