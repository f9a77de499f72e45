using System.IO;
using Assets.Scripts.Data.AppData;
using DorlaVia.Saving;
using Xunit;

[Collection("Engine")]
public class SaveTests
{
    [Fact]
    public void EncryptedStoreKeepsItsValuesInAFreshStore()
    {
        using (new TestWorld())
        {
            var store = new JSDataStorage<AppDataSO>("_adt", "hra");
            store.Data.AppOpenCount = 3;
            store.Data.BoughtOffersList.Add("starter");
            store.Data.ControlType = "ctrl_2";
            store.Data.Save();

            var fileText = File.ReadAllText(Path.Combine(StandardPaths.SaveDataDirectory, "_adt.dat"));
            Assert.DoesNotContain("AppOpenCount", fileText);

            var reloaded = new JSDataStorage<AppDataSO>("_adt", "hra");
            Assert.Equal(3, reloaded.Data.AppOpenCount);
            Assert.Equal(new[] { "starter" }, reloaded.Data.BoughtOffersList);
            Assert.Equal("ctrl_2", reloaded.Data.ControlType);
        }
    }

    [Fact]
    public void FileThatDoesNotDecryptIsBackedUpAndTheDataReset()
    {
        using (new TestWorld())
        {
            var store = new JSDataStorage<AppDataSO>("_adt", "hra");
            store.Data.AppOpenCount = 5;
            store.Save();
            var path = Path.Combine(StandardPaths.SaveDataDirectory, "_adt.dat");
            File.WriteAllText(path, "bm90IGVuY3J5cHRlZCBieSB0aGlzIGtleQ==");

            var reloaded = new JSDataStorage<AppDataSO>("_adt", "hra");

            Assert.Equal(0, reloaded.Data.AppOpenCount);
            Assert.True(reloaded.Data.SoundEnabled);
            Assert.Equal("bm90IGVuY3J5cHRlZCBieSB0aGlzIGtleQ==", File.ReadAllText(Path.Combine(StandardPaths.SaveDataDirectory, "_adt.bkp")));
        }
    }

    [Fact]
    public void StoreWithoutKeyIsPlainJson()
    {
        using (new TestWorld())
        {
            var store = new JSDataStorage<AppDataSO>("_plain", null);
            store.Data.AppOpenCount = 2;
            store.Save();

            Assert.Contains("\"AppOpenCount\":2", File.ReadAllText(Path.Combine(StandardPaths.SaveDataDirectory, "_plain.dat")));
        }
    }
}
