using System;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using Xunit;

namespace Tests.Dough
{
    [Collection("Engine")]
    public class ChestSlotRecordTests : IDisposable
    {
        private readonly TestWorld _world = new TestWorld();

        [Fact]
        public void StartedChestIsClaimableOnlyWhenItsTimeIsUp()
        {
            var slow = new ChestSlotReward { SlotId = ChestSlotID.Slot1, ChestId = ChestID.Wooden, UT = 3600 };
            var instant = new ChestSlotReward { SlotId = ChestSlotID.Slot3, ChestId = ChestID.Tutorial, UT = 0 };

            Assert.False(slow.IsRunning() || slow.IsClaimable());
            slow.StartTimer();
            instant.StartTimer();

            Assert.True(slow.IsRunning());
            Assert.False(slow.IsClaimable());
            Assert.False(instant.IsRunning());
            Assert.True(instant.IsClaimable());
            slow.RemoveTimer();
            Assert.False(slow.IsRunning() || slow.IsClaimable());
        }

        public void Dispose()
        {
            _world.Dispose();
        }
    }
}
