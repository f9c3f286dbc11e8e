/*
 * A pooled record of one ability cast: its start frame, its duration in frames, the units it
 * affected and whether it is live.
 */
using System.Collections.Generic;
using LineWars.Model;

namespace LineWars.Controller
{
	public class AbilityCastInstance
	{
		public Ability Ability;
		public readonly List<Unit> AffectedUnits = new List<Unit>(20);
		public int Time;
		public int Duration;
		public bool IsActive;
	}
}
