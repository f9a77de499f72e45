using System;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using UnityEngine;
using Xunit;

namespace Tests.Dough
{
    [Collection("Engine")]
    public class ChestManagerTests : IDisposable
    {
        private readonly TestWorld _world = new TestWorld();

        /// <summary>
        /// The ChestSlotRewards value as the server keeps it.
        /// </summary>
        private const string ServerRecords =
            "{\"SlotRewards\":[{\"SlotId\":1,\"ChestId\":7,\"UT\":3600,\"StartTime\":0,\"Duration\":0," +
            "\"Currs\":[{\"ID\":\"CN\",\"Amount\":120}],\"Cards\":[{\"ID\":\"Messi\",\"Amount\":2}]," +
            "\"Hats\":[{\"ID\":\"HatBaseballCap1\",\"Amount\":1}],\"Accessories\":[],\"Gift\":15}]}";

        public ChestManagerTests()
        {
            for (int i = 1; i <= 4; i++)
            {
                GlobalData.TruhlyData.ClearTruhlu(i);
                GlobalData.TruhlyData.GetTruhla(i).NewFlag = false;
            }
        }

        [Fact]
        public void ChestSlotRecordIsKeptAndItsChestFillsTheSlot()
        {
            var records = JsonUtility.FromJson<ChestsData>(ServerRecords);

            ChestManager.Instance.SetSlotRewards(records.SlotRewards);
            ChestManager.Instance.AddChestsToSlots(true);

            ChestSlotReward record = ChestManager.Instance.GetSlotReward(ChestSlotID.Slot2);
            Assert.NotNull(record);
            Assert.Equal(ChestID.Gold, record.ChestId);
            Assert.Equal(120, Assert.Single(record.Currs).Amount);
            Assert.Equal("Messi", Assert.Single(record.Cards).ID);
            Assert.Equal(15, record.Gift);
            Assert.Null(ChestManager.Instance.GetSlotReward(ChestSlotID.Slot1));
            Assert.Equal(ChestID.Gold, GlobalData.TruhlyData.GetTruhla(2).ChestID);
            Assert.True(GlobalData.TruhlyData.GetTruhla(2).NewFlag);
            Assert.Equal(ChestID.Undefined, GlobalData.TruhlyData.GetTruhla(1).ChestID);
        }

        [Fact]
        public void SlotIsEmptiedWhenTheServerNoLongerHoldsItsChest()
        {
            ChestManager.Instance.SetSlotRewards(JsonUtility.FromJson<ChestsData>(ServerRecords).SlotRewards);
            ChestManager.Instance.AddChestsToSlots(false);
            var previous = ChestManager.Instance.SlotRewards;

            ChestManager.Instance.SetSlotRewards(JsonUtility.FromJson<ChestsData>("{\"SlotRewards\":[]}").SlotRewards);
            ChestManager.Instance.AddChestsToSlots(false);

            Assert.Single(previous);
            Assert.Empty(ChestManager.Instance.SlotRewards);
            Assert.Equal(ChestID.Undefined, GlobalData.TruhlyData.GetTruhla(2).ChestID);
            Assert.False(GlobalData.TruhlyData.GetTruhla(2).NewFlag);
        }

        public void Dispose()
        {
            _world.Dispose();
        }
    }
}
