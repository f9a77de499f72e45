/*
 * Turns a group of stat labels on or off together with its own object. Both public methods
 * delegate to SetActive. It toggles this object first, then each label's GameObject, skipping
 * unassigned entries and returning early when the list is null.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Objects.LeveledCards.Presets;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class CardDetailInfoLabelsController : MonoBehaviour {
        public List<StatAndGO> Labels;

        void Start() {

        }

        public void ActivateAll() {
            this.SetActive(true);
        }

        public void DeactiveteAll() {
            this.SetActive(false);
        }

        private void SetActive(bool active) {
            base.gameObject.SetActive(active);
            if (this.Labels == null) {
                return;
            }

            // Labels are toggled even when deactivating, so they are already in the requested
            // state the next time the parent is shown.
            foreach (var label in Labels) {
                if (label.GameObject != null) {
                    label.GameObject.SetActive(active);
                }
            }

        }
    }
}
