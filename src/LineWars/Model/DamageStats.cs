/*
 * Serializable attack stats for one attack type. Damage and reload time are UnitStats whose
 * Default starts equal to the value given.
 */
namespace LineWars.Model {

	using System;

	[Serializable]
	public class DamageStats {
		public UnitStat Damage;
		public int AnimationDelay;
		public UnitStat ReloadTime;

		public DamageStats(int damage, int animDelay, int reloadTime) {
			Damage = new UnitStat(damage);
			AnimationDelay = animDelay;
			ReloadTime = new UnitStat(reloadTime);
		}

		public DamageStats() {

		}
	}
}
