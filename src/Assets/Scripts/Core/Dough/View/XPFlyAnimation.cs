/*
 * The XP gained, shown as a number that flies from where it was earned to the profile's level
 * display. Initialize sets the amount and starts the flight; when the number arrives the callback
 * runs and the object is destroyed. The flight runs on unscaled time, so it also moves while the
 * game is paused.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Core.Dough.View
{
    public class XPFlyAnimation : MonoBehaviour
    {
        public TextMeshProUGUI AmountText;

        /// <summary>
        /// Seconds the flight takes.
        /// </summary>
        public float Duration = 0.8f;

        public void Initialize(int amount, Vector3 startPosition, Vector3 targetPosition, Action onFinished)
        {
            if (AmountText != null)
            {
                AmountText.text = "+" + amount;
            }
            StartCoroutine(Fly(startPosition, targetPosition, onFinished));
        }

        private IEnumerator Fly(Vector3 startPosition, Vector3 targetPosition, Action onFinished)
        {
            transform.position = startPosition;
            for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / Duration)
            {
                transform.position = Vector3.Lerp(startPosition, targetPosition, t);
                yield return null;
            }
            transform.position = targetPosition;

            if (onFinished != null)
            {
                onFinished();
            }
            Destroy(gameObject);
        }
    }
}
