/*
 * Pickup item spawned by an ability; Init keeps only the owning ability controller and ignores the
 * index, ignore list and context it is given.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Objects.Player;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability
{
	public class HealOnPickUp : MonoBehaviour, SpawnedItemByAbility
	{
		public float healthPercents = 0.2f;
		/// <summary>
		/// Amount subtracted from the animation progress per second, so at 4 the pickup shrink
		/// lasts about a quarter of a second.
		/// </summary>
		public float pickupAnimSpeed = 4f;
		private AbilityControllerBase _controller;

		public void Init(int index, Collider2D[] toIgnor, AbilityControllerBase owner, object contex = null)
		{
			_controller = owner;
		}

		public void OnTriggerEnter2D(Collider2D other)
		{
		}
		private IEnumerator AnimatePickup(PlayerController player)
		{
			Transform playerTransform = player.transform;
			Vector3 startingScale = base.transform.localScale;
			Vector3 startingPos = base.transform.position;
			BoxCollider2D[] colliders = GetComponents<BoxCollider2D>();
			Rigidbody2D rb = GetComponent<Rigidbody2D>();
			Animator animator = GetComponent<Animator>();
			// Colliders, physics and the animator are switched off first so the item can neither
			// be triggered again nor moved while it shrinks toward the player.
			foreach (BoxCollider2D boxCollider2D in colliders)
			{
				boxCollider2D.enabled = false;
			}
			if ((bool)rb)
			{
				rb.simulated = false;
			}
			if ((bool)animator)
			{
				animator.enabled = false;
			}
			for (float i = 1f; i >= 0f; i -= pickupAnimSpeed * Time.deltaTime)
			{
				// Squaring eases the motion; at i = 0.5, s = 0.25, so the item is at quarter scale
				// and three quarters of the way to half a unit above the player.
				float s = i * i;
				base.transform.localScale = s * startingScale;
				base.transform.position = Vector3.Lerp(playerTransform.position + 0.5f * Vector3.up, startingPos, s);
				yield return null;
			}
			if ((bool)_controller)
			{
				// For an AbilitySpawnItemController owner, this deactivation runs its OnDisable,
				// which destroys every item it spawned, this one included.
				_controller.gameObject.SetActive(false);
			}
			base.transform.localScale = startingScale;
			foreach (BoxCollider2D boxCollider2D in colliders)
			{
				boxCollider2D.enabled = true;
			}
			if ((bool)rb)
			{
				rb.simulated = true;
			}
			if ((bool)animator)
			{
				animator.enabled = true;
			}
		}
	}
}
