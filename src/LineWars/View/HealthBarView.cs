/*
 * Shows a health fraction by scaling the bar's x axis, so a value of 0.5 draws it at half width.
 */
using UnityEngine;

namespace LineWars.View
{
	public class HealthBarView : MonoBehaviour
	{
		public float CurrentHp { get; private set; }

		public Transform barImage;
		public SpriteRenderer archetypeIcon;

		public void Set(float hpNormalized)
		{
			CurrentHp = hpNormalized;
			barImage.localScale = new Vector3(hpNormalized, 1, 1);
		}
	}
}
