// Stand-in internals (not a PlayFab API): cloud functions that change currencies and items - adding
// and spending currency, granting card uses, merging duplicate items and saving the character.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    public static class InventoryFunctions
    {
        /// <summary>{currencyName, currencyAmount}: adds; returns the new balance.</summary>
        [CloudFunction("addUserCurrency")]
        public static object AddUserCurrency(CloudContext c)
        {
            string code = c.RequiredString("currencyName");
            int amount = c.Int("currencyAmount");
            if (amount < 0)
            {
                throw c.Fail("currencyAmount must not be negative");
            }
            int balance = Accounts.AddCurrency(c.Player, code, amount);
            return c.Changed("currencyName", code, "balance", balance);
        }

        /// <summary>{currencyName, currencyAmount, ver}: takes the amount, or fails when the balance is short.</summary>
        [CloudFunction("subtractUserCurrency")]
        public static object SubtractUserCurrency(CloudContext c)
        {
            string code = c.RequiredString("currencyName");
            int amount = Math.Abs(c.Int("currencyAmount"));
            int balance = Accounts.SubtractCurrency(c.Player, code, amount);
            return c.Changed("currencyName", code, "balance", balance);
        }

        /// <summary>{Name, Value}: grants the item, or adds uses to the one owned.</summary>
        [CloudFunction("AddUserItemUses")]
        public static object AddUserItemUses(CloudContext c)
        {
            ItemInstance item = Grant(c, c.RequiredString("Name"), c.Int("Value"));
            return c.Changed("ID", item.ItemId, "RemainingUses", item.RemainingUses ?? 0);
        }

        /// <summary>
        /// {items:[{ID, Amount}]}: AddUserItemUses for each entry; the amount of a card unlocked by it
        /// already counts the card itself (UnlockAndAddCards raised it).
        /// </summary>
        [CloudFunction("AddUserItemsUses")]
        public static object AddUserItemsUses(CloudContext c)
        {
            var granted = new JsonArray();
            foreach (JsonObject entry in c.Array("items").OfType<JsonObject>())
            {
                object id;
                object amount;
                if (!entry.TryGetValue("ID", out id) || id == null)
                {
                    throw c.Fail("An item entry has no ID");
                }
                entry.TryGetValue("Amount", out amount);
                ItemInstance item = Grant(c, Convert.ToString(id), amount == null ? 1 : Convert.ToInt32(amount));
                granted.Add(CloudContext.Object("ID", item.ItemId, "RemainingUses", item.RemainingUses ?? 0));
            }
            return c.Changed("Items", granted);
        }

        private static ItemInstance Grant(CloudContext c, string itemId, int uses)
        {
            if (uses <= 0)
            {
                throw c.Fail("The amount of " + itemId + " must be positive");
            }
            return Accounts.GrantItem(c.Player, itemId, uses);
        }

        /// <summary>
        /// {Cards:[ids]}: each listed item kept once - the copy with the highest level, then the
        /// most uses - and the other copies removed.
        /// </summary>
        [CloudFunction("FixDuplicityInInventory")]
        public static object FixDuplicityInInventory(CloudContext c)
        {
            var fixedIds = new JsonArray();
            foreach (string id in c.Array("Cards").Select(v => Convert.ToString(v)).Distinct())
            {
                List<ItemInstance> copies = c.Player.Inventory.Where(i => i.ItemId == id).ToList();
                if (copies.Count < 2)
                {
                    continue;
                }
                ItemInstance kept = copies
                    .OrderByDescending(i => LevelOf(i))
                    .ThenByDescending(i => i.RemainingUses ?? 0)
                    .First();
                foreach (ItemInstance copy in copies.Where(i => i != kept))
                {
                    c.Player.Inventory.Remove(copy);
                }
                fixedIds.Add(id);
            }
            return CloudContext.Object("Fixed", fixedIds);
        }

        private static int LevelOf(ItemInstance item)
        {
            string lvl;
            int level;
            return item.CustomData != null && item.CustomData.TryGetValue("lvl", out lvl) && int.TryParse(lvl, out level) ? level : 0;
        }

        /// <summary>{CardID, HatID, ShirtID, AccessoryID}: saves the outfit as read-only Character.</summary>
        [CloudFunction("SetCharacterSettings")]
        public static object SetCharacterSettings(CloudContext c)
        {
            string card = c.RequiredString("CardID");
            if (Accounts.FindItem(c.Player, card) == null)
            {
                throw c.Fail("Card not owned: " + card);
            }
            var character = CloudContext.Object("CardID", card);
            foreach (string part in new[] { "HatID", "ShirtID", "AccessoryID" })
            {
                if (c.Has(part))
                {
                    character[part] = c.String(part);
                }
            }
            c.SetReadOnly("Character", character);
            return character;
        }
    }
}
