/*
 * One window the game can open: its ID, how its instance is kept and the prefab it is made from.
 * When no prefab is set, the prefab is loaded from Resources by the window manager's prefix and the
 * ID (Windows/<ID>).
 */
using UnityEngine;

namespace DorlaVia.View.Window
{
    [CreateAssetMenu(fileName = "WindowDefinition", menuName = "DorlaVia/Window/Window Definition")]
    public class WindowDefinition : ScriptableObject
    {
        public string ID;
        public WindowPreloadSetting PreloadSetting = WindowPreloadSetting.None;
        public WindowPoolingBehaviour PoolingBehaviour = WindowPoolingBehaviour.KeepState;
        public GameObject Prefab;
    }
}
