/*
 * Resizes a goal's graphics to a height chosen by a 0–1 ratio, also while in edit mode. The ratio
 * maps linearly from MinHeight to MaxHeight, and UpdateGraphic turns that height into clip values
 * for the front and back sprites, a shadow width and the container's vertical position. Setting
 * HeightRatio or editing values in the inspector reruns it.
 */
using NGS;
using DorlaVia.EditorUtils.EditorAtributes;
using DorlaVia.ExtensionMethods;
using UnityEngine;

namespace Assets.Scripts.Objects.Branka
{
	[ExecuteInEditMode]
	public class BrankaController : MonoBehaviour
	{
		public Transform ContainerTransform;
		public ClipSpriteController FrontGraphic;
		public ClipSpriteController BackGraphic;
		
		public float OffsetGraphicTop = 0.27f;
		public float OffsetBackFrontVertical = 0.13f;

		public float MinHeight = 1.8f;
		public float MaxHeight = 2.6f;

		[Header("Shadow")]
		public Transform ShadowTransform;
		
		public float MinShadowScale = 0.9f;
		public float MaxShadowScale = 1.3f;
		
		[Range(0f, 1f)]
		[SerializeField] private float _heightRatio = 1f;

		public float HeightRatio
		{
			get { return _heightRatio;}
			set { SetHeightRatio(value);}
		}

		private void OnValidate () 
		{
			UpdateGraphic();
		}

		public Vector3 GetBrankaGoalPoint()
		{
			// The goal point sits the current goal height above the transform; example: ratio 0.5
			// with the defaults gives 1.8 + 0.8 × 0.5 = 2.2.
			return transform.position.WithY(transform.position.y + ((MaxHeight - MinHeight) * HeightRatio + MinHeight));
		}

		public float GetHeight()
		{
			return MinHeight + (MaxHeight - MinHeight) * _heightRatio;
		}

		[ShowAsButton("Set max height to sprite height minus OffsetGraphicTop and OffsetBackFrontVertical")]
		public void SetMaxHeightToSpriteHeight()
		{
			// At ratio 1 this makes the front clip's MinY exactly 0, since the offsets cancel in
			// UpdateGraphic.
			MaxHeight = FrontGraphic.SpriteSize.y - OffsetGraphicTop - OffsetBackFrontVertical;
			UpdateGraphic();
		}

		private void SetHeightRatio(float value)
		{
			// Clamps to 0–1; example: 1.4 becomes 1 and −0.2 becomes 0.
			if (value < 0)
			{
				value = 0;
			}
			else if (value > 1)
			{
				value = 1;
			}
			_heightRatio = value;
			UpdateGraphic();
		}

		private void UpdateGraphic()
		{
			if (FrontGraphic == null || BackGraphic == null)
			{
				return;
			}
			
			var height = MinHeight + (MaxHeight - MinHeight) * _heightRatio;
			
			// The front adds the vertical offset and the back subtracts it, so with equal sprite
			// sizes the back covers 2 × OffsetBackFrontVertical less height; example: height 2.2
			// and sprite height 3 give front MinY 1 − 2.6 / 3 ≈ 0.13 and back 1 − 2.34 / 3 = 0.22.
			FrontGraphic.MinY = 1 - (OffsetGraphicTop + height + OffsetBackFrontVertical) / FrontGraphic.SpriteSize.y;
			BackGraphic.MinY = 1 - (OffsetGraphicTop + height - OffsetBackFrontVertical) / BackGraphic.SpriteSize.y;

			if (ShadowTransform != null)
			{
				// Shadow width grows linearly with the ratio, from 0.9 to 1.3 with the defaults;
				// only x changes.
				ShadowTransform.localScale = ShadowTransform.localScale.WithX(MinShadowScale + (MaxShadowScale - MinShadowScale) * _heightRatio);
			}

			ContainerTransform.localPosition = ContainerTransform.localPosition.WithY(height);
		}
	}
}
