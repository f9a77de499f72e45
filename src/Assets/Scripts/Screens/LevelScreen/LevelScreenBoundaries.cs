/*
 * Sets the size and offset of up to five 2D box colliders around the play area from a floor height
 * and a field width. UpdateColliders caches the floor height and half the width, then
 * UpdatePositions sets each linked collider. Only collider sizes and offsets change, never
 * transforms, so all values are in each collider's own local space. Walls stand outside the field
 * edges. The floor, floor trigger and ceiling span the full distance between the walls' outer
 * faces.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    /// <summary>
    /// Updates field boundaries (walls, floor, ceiling) based on floor height and field width
    /// </summary>
    public class LevelScreenBoundaries : MonoBehaviour
    {
        [Header("Boundaries")]
        public BoxCollider2D LeftWall;
        public BoxCollider2D RightWall;
        public BoxCollider2D Floor;
        public BoxCollider2D FloorTrigger;
        public BoxCollider2D Ceiling;

        [Header("Settings")]
        public float Thickness = 0.2f;
        public float WallOffsetFromField = 0.4f; // how far out walls go from field edge
        public float PlayableHeight = 20f; // vertical playable area above floor

        private float _cachedFloorHeight;
        private float _cachedHalfFieldWidth;

        /// <summary>
        /// Update boundaries with current field dimensions
        /// </summary>
        public void UpdateColliders(float floorHeight, float fieldWidth)
        {
            _cachedFloorHeight = floorHeight;
            // Only half the width is kept because every collider is placed symmetrically around x
            // = 0.
            _cachedHalfFieldWidth = fieldWidth / 2f;

            UpdatePositions();
        }

        private void UpdatePositions()
        {
            if (LeftWall != null)
            {
                LeftWall.size = new Vector2(Thickness, PlayableHeight);
                // With the defaults (field 9.47, so half is 4.735; offset 0.4; thickness 0.2), x =
                // -4.735 - 0.4 - 0.1 = -5.235, putting the inner face at -5.135. The y centre is
                // floor + 10, so the wall runs from the floor up to the ceiling's underside.
                LeftWall.offset = new Vector2(
                    -_cachedHalfFieldWidth - WallOffsetFromField - Thickness / 2f,
                    _cachedFloorHeight + PlayableHeight / 2f);
            }

            if (RightWall != null)
            {
                RightWall.size = new Vector2(Thickness, PlayableHeight);
                RightWall.offset = new Vector2(
                    _cachedHalfFieldWidth + WallOffsetFromField + Thickness / 2f,
                    _cachedFloorHeight + PlayableHeight / 2f);
            }

            if (Floor != null)
            {
                // Width (half + Thickness + offset) * 2 equals the span between the walls' outer
                // faces: (4.735 + 0.2 + 0.4) * 2 = 10.67 with the defaults.
                Floor.size = new Vector2(
                    (_cachedHalfFieldWidth + Thickness + WallOffsetFromField) * 2f,
                    Thickness * 2f);
                // The floor is 2 * Thickness tall and centred one Thickness below floorHeight, so
                // its top edge lies exactly on floorHeight.
                Floor.offset = new Vector2(0f, _cachedFloorHeight - Thickness);
            }

            if (FloorTrigger != null)
            {
                FloorTrigger.size = new Vector2(
                    (_cachedHalfFieldWidth + Thickness + WallOffsetFromField) * 2f,
                    Thickness * 2f);
                // Same geometry as Floor, so the trigger overlaps the solid floor exactly.
                FloorTrigger.offset = new Vector2(0f, _cachedFloorHeight - Thickness);
            }

            if (Ceiling != null)
            {
                Ceiling.size = new Vector2(
                    (_cachedHalfFieldWidth + Thickness + WallOffsetFromField) * 2f,
                    Thickness);
                // The centre is half a Thickness above floor + PlayableHeight, so the ceiling's
                // bottom face sits exactly at the top of the playable area.
                Ceiling.offset = new Vector2(0f, _cachedFloorHeight + PlayableHeight + Thickness / 2f);
            }
        }
    }
}
