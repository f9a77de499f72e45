/*
 * Keeps two tutorial tasks for the inspector and the parent object handed to InitializeTutorial,
 * which each later call overwrites.
 */
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    public class TutorialShopWindowController : MonoBehaviour
    {
        private Object _parentController;
        public TutorialTask Tutorial12;
        public TutorialTask Tutorial13;

        private void Start()
        {

        }

        private void Update()
        {

        }

        public void InitializeTutorial(Object parentController)
        {
            _parentController = parentController;
        }

        public void CallTutorialList()
        {
            
        }
    }
}
