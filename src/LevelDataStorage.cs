/*
 * Defines an empty MonoBehaviour in the global namespace that holds no data or logic.
 */
using UnityEngine;

public class LevelDataStorage : MonoBehaviour
{
}
