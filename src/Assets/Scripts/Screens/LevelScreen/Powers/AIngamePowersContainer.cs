/*
 * Base for containers that hold a queue of power entries and turn a perk definition into a live,
 * inactive power controller. A subclass fills the queue in InitializeAvailablePerks and supplies
 * the owner, the opponent and their goals through the four abstract getters. Callers then take
 * entries one at a time with GetNextAvailablePerk. InstantiatePowerPrefab loads the perk's prefab
 * from Resources, caching it by perk ID. It then clones the prefab and initializes it with the
 * ball, the match manager and whichever sides this container reports.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Objects.Branka;
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Playfab;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers
{
    public abstract class AIngamePowersContainer<TQueueElement>
        where TQueueElement : class
    {
        /// <summary>
        /// Static in a generic class, so each closed TQueueElement type keeps its own cache, shared
        /// by all of its instances for the life of the app domain.
        /// </summary>
        private static Dictionary<PerkID, GameObject> _cachedPrefabs = new Dictionary<PerkID, GameObject>();

        protected Queue<TQueueElement> _availablePerks;

        public abstract void InitializeAvailablePerks(MatchManager matchManager, IngamePowersManager ingamePowersManager);

        public TQueueElement GetNextAvailablePerk()
        {
            // Returns null both when the queue has not been built and when it has been drained, so
            // callers cannot tell the two apart.
            if (_availablePerks == null || _availablePerks.Count < 1)
            {
                return null;
            }
            return _availablePerks.Dequeue();
        }

        protected APowerController InstantiatePowerPrefab(PerkDefinition perkDef, int level, MatchManager matchManager, IngamePowersManager ingamePowersManager)
        {
            GameObject prefab = GetPowerPrefab(perkDef.ID);
            // No prefab was found for this perk ID, so no instance is created.
            if (prefab == null)
            {
                return null;
            }
            GameObject prefabInstance = Object.Instantiate(prefab);
            // The clone is kept inactive until the power is applied.
            prefabInstance.SetActive(false);
            APowerController powerController = prefabInstance.GetComponent<APowerController>();
            powerController.Initialize(perkDef, level, GetOwner(matchManager), GetOpponent(matchManager), matchManager.BallController, GetOwnerGoal(matchManager), GetOpponentGoal(matchManager), matchManager, ingamePowersManager);
            return powerController;
        }

        private GameObject GetPowerPrefab(PerkID perkID)
        {
            GameObject cachedPrefab;
            // A cached null also counts as a hit, so a missing prefab is looked up in Resources
            // only once per ID.
            if (_cachedPrefabs.TryGetValue(perkID, out cachedPrefab))
            {
                return cachedPrefab;
            }
            // The prefab is found by its perk ID's enum name under the Powers resources folder,
            // for example Powers/SomePerk.
            GameObject prefab = (GameObject) Resources.Load("Powers/" + perkID.ToString());
            _cachedPrefabs.Add(perkID, prefab);
            return prefab;
        }

        protected abstract PlayerController GetOwner(MatchManager matchManager);

        protected abstract PlayerController GetOpponent(MatchManager matchManager);

        protected abstract BrankaController GetOwnerGoal(MatchManager matchManager);

        protected abstract BrankaController GetOpponentGoal(MatchManager matchManager);
    }
}
