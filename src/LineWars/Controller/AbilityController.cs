/*
 * Runs abilities inside the simulation: it reacts to spawn, death and attack events, filters
 * candidate units, applies the ability to those that remain and later undoes timed effects.
 * TriggerAbility first checks IsAbilityReady and sets the pivot unit. It then runs the five
 * UnitFilters over a copy of the targets, takes a cast from the pool and applies the ability to
 * each remaining unit through every AbilityProcessor. Casts with a positive Duration are kept in
 * _castedAbilities. OnUpdate refreshes aura casts each frame and, once Duration frames have
 * passed, runs each processor's Remove, detaches the ability from the units and returns the cast
 * to the pool.
 */
using System;
using System.Collections.Generic;
using LineWars.Model;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace LineWars.Controller
{
	public class AbilityController : SimulationListener
	{
		public delegate void OnAbilityTriggeredHandler(Ability ability, List<Unit> targets);

		/// <summary>
		/// _unitFilterBuffer holds the filtered targets of the current trigger and is the list
		/// passed to OnAbilityTriggered. The next trigger overwrites it, so a handler that keeps
		/// the targets needs its own copy.
		/// </summary>
		private readonly List<Unit> _unitFilterBuffer = new List<Unit>(100);
		private readonly List<Unit> _unitBuffer = new List<Unit>(100);
		private readonly List<AbilityCastInstance> _castedAbilities = new List<AbilityCastInstance>(100);
		
		/// <summary>
		/// With a fixed seed, the same sequence of triggers gives the same chance rolls on every
		/// run.
		/// </summary>
		private readonly System.Random _random = new System.Random(6969);
		private readonly UnitFilter[] _filters;
		private readonly List<AbilityProcessors.AbilityProcessor> _abilityProcessors;
		private readonly Dictionary<string, AbilityData> _configsDict;
		/// <summary>
		/// CastAbility takes casts from this pool, and OnUpdate gives them back once their duration
		/// ends.
		/// </summary>
		private readonly Pool<AbilityCastInstance> _abilityCastPool = new Pool<AbilityCastInstance>(100);
		private readonly BattleController _battleController;
		private readonly LineController _lineController;

		public event OnAbilityTriggeredHandler OnAbilityTriggered;

		public AbilityController(Simulation simulation, LineController lineController, ICollection<AbilityData> configs) :
			base(simulation)
		{
			_lineController = lineController;
			// Config names are dictionary keys, so two configs with the same name, or a null name,
			// make Add throw.
			_configsDict = new Dictionary<string, AbilityData>(configs.Count);
			foreach (AbilityData config in configs)
			{
				_configsDict.Add(config.Name, config);
			}

			_abilityProcessors = new List<AbilityProcessors.AbilityProcessor>()
			{
				new AbilityProcessors.AbilityStatProcessor()
			};

			// These filters run in this order on one list, each receiving what the previous one
			// left; DistanceFilter is given the line length.
			_filters = new UnitFilter[]
			{
				new LineFilter(),
				new SideFilter(),
				new QueueFilter(),
				new DistanceFilter(lineController.Length),
				new UnitStateFilter()
			};

			// Triggers come from these static events: OnSpawn abilities fire on spawn, OnDeath
			// abilities on a kill and OnAttack abilities when damage is dealt.
			EventManager.OnUnitKilled += OnUnitKilled;
			EventManager.OnUnitSpawned += OnUnitSpawned;
			EventManager.OnUnitDamagedOtherUnit += OnUnitDamagedOtherUnit;
		}

		public AbilityData GetAbilityConfig(string name)
		{
			if (!String.IsNullOrEmpty(name) && _configsDict.ContainsKey(name))
			{
				return _configsDict[name];
			}

			return null;
		}

		protected override void OnUpdate(int frame)
		{
			// Expired casts are only marked inside the loop and removed after it, because removing
			// from _castedAbilities during the foreach would throw.
			bool needRemove = false;

			foreach (AbilityCastInstance cast in _castedAbilities)
			{
				Ability ability = cast.Ability;
				if (ability.Data.CastType == CastType.Aura)
				{
					foreach (Unit target in cast.AffectedUnits)
					{
						foreach (AbilityProcessors.AbilityProcessor processor in _abilityProcessors)
						{
							processor.UpdateAura(ability, target);
						}
					}
				}

				// Example: a cast made at frame 100 with Duration 30 ends on the first update
				// where frame is 130 or more. Casts with Duration 0 are never stored, so they
				// never reach this check.
				if (cast.Duration > 0 && frame - cast.Time >= cast.Duration)
				{
					foreach (Unit target in cast.AffectedUnits)
					{
						foreach (AbilityProcessors.AbilityProcessor processor in _abilityProcessors)
						{
							processor.Remove(ability, target);
						}

						Debug.Log($"Ability <color=#FFD600>{ability.Data.Name}</color> removed from <color=#A1FF83>{target.Name}</color>");
						target.RemoveAbility(ability);
					}

					cast.AffectedUnits.Clear();
					cast.IsActive = false;
					needRemove = true;
					// The cast goes back to the pool while it is still in the list; RemoveAll
					// below drops it by its cleared IsActive flag.
					_abilityCastPool.Return(cast);
				}
			}

			if (needRemove)
			{
				_castedAbilities.RemoveAll(c => !c.IsActive);
			}
		}

		protected override void OnInputExecuted(InputNode input)
		{
		}

		/// <summary>
		/// Computes who the ability would hit without triggering it: it starts from all active
		/// units, runs the same filters and writes the result into the caller's list.
		/// </summary>
		public void FillAbilityTargets(Ability ability, List<Unit> targets, int lineIndex, BattleSide side)
		{
			CheckAbilityPivotUnit(ability, side, lineIndex);
			targets.Clear();
			targets.AddRange(Simulation.ActiveUnits);

			foreach (UnitFilter filter in _filters)
			{
				filter.Filter(ability, lineIndex, targets);
			}
		}

		public void TriggerAbility(Ability ability, List<Unit> targets, int lineIndex)
		{
			if (!IsAbilityReady(ability))
				return;
			
			// The pivot is taken from the owner's side here, whereas FillAbilityTargets takes the
			// side from its caller.
			CheckAbilityPivotUnit(ability, ability.OwnerSide, lineIndex);
			// Filtering a copy leaves the caller's list, which may be Simulation.ActiveUnits,
			// unchanged.
			_unitFilterBuffer.Clear();
			_unitFilterBuffer.AddRange(targets);
			
			foreach (UnitFilter filter in _filters)
			{
				filter.Filter(ability, lineIndex, _unitFilterBuffer);
			}

			// TriggerFrame and TriggeredAmount feed the cooldown and trigger-limit checks, and
			// they advance only when at least one unit is left after filtering.
			if (_unitFilterBuffer.Count > 0)
			{
				ability.TriggerFrame = Simulation.Frame;
				ability.TriggeredAmount++;
				
				AbilityCastInstance cast = CastAbility(ability);
				foreach (Unit target in _unitFilterBuffer)
				{
					ApplyAbilityToUnit(cast, target);
				}

				OnAbilityTriggered?.Invoke(ability, _unitFilterBuffer);
			}
		}

		/// <summary>
		/// Single-target overload. _unitBuffer is kept apart from _unitFilterBuffer because the
		/// other overload copies its argument into _unitFilterBuffer.
		/// </summary>
		public void TriggerAbility(Ability ability, Unit target, int lineIndex)
		{
			_unitBuffer.Clear();
			_unitBuffer.Add(target);
			TriggerAbility(ability, _unitBuffer, lineIndex);
		}

		private AbilityCastInstance CastAbility(Ability ability)
		{
			AbilityCastInstance abilityCastInstance = _abilityCastPool.Pick();
			abilityCastInstance.Duration = ability.Data.Duration;
			abilityCastInstance.Time = Simulation.Frame;
			abilityCastInstance.IsActive = true;
			abilityCastInstance.Ability = ability;
			// Cleared because a pooled instance may be reused from an earlier cast.
			abilityCastInstance.AffectedUnits.Clear();
			// Only timed casts are tracked; a Duration of 0 or less applies once and is never
			// undone by OnUpdate.
			if (abilityCastInstance.Duration > 0)
			{
				_castedAbilities.Add(abilityCastInstance);
			}

			return abilityCastInstance;
		}

		private bool IsAbilityReady(Ability ability)
		{
			// The roll is only made for chance values from 1 to 99; 0 or 100 and above always
			// pass. Next(0,100) gives 0 to 99, so a chance of 30 passes on rolls 0 to 29, which is
			// 30 out of 100.
			if (ability.Data.Chance > 0 && ability.Data.Chance < 100 && _random.Next(0, 100) >= ability.Data.Chance)
			{
				return false;
			}

			if (ability.Data.CastType == CastType.Instant)
			{
				// Example of the Instant cooldown: with TriggerFrame 50 and Cooldown 20, the
				// ability is ready again from frame 70.
				if (Simulation.Frame - ability.TriggerFrame < ability.Data.Cooldown)
				{
					return false;
				}

				// A MaxTriggerAmount of 0 or less means there is no limit on triggers.
				if (ability.Data.MaxTriggerAmount > 0 && ability.TriggeredAmount >= ability.Data.MaxTriggerAmount)
				{
					return false;
				}
			}
			else if (ability.Data.CastType == CastType.Aura)
			{
				// An aura is not cast again while ability.IsActive is set.
				if (ability.IsActive)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Sets ability.PivotUnit to the owner by default. For FirstAlly or FirstEnemy, relative to
		/// the given side, it uses the first alive unit on the line with the same index; an empty
		/// line keeps the owner.
		/// </summary>
		public void CheckAbilityPivotUnit(Ability ability, BattleSide side, int lineIndex)
		{
			Unit pivotUnit = ability.Owner;

			if (side == BattleSide.Right)
			{
				if (ability.Data.PivotUnit == PivotUnit.FirstAlly && _lineController.RightLines[lineIndex].AliveUnits.Count > 0)
				{
					pivotUnit = _lineController.RightLines[lineIndex].AliveUnits[0];
				}

				if (ability.Data.PivotUnit == PivotUnit.FirstEnemy && _lineController.LeftLines[lineIndex].AliveUnits.Count > 0)
				{
					pivotUnit = _lineController.LeftLines[lineIndex].AliveUnits[0];
				}
			}
			else
			{
				if (ability.Data.PivotUnit == PivotUnit.FirstAlly && _lineController.LeftLines[lineIndex].AliveUnits.Count > 0)
				{
					pivotUnit = _lineController.LeftLines[lineIndex].AliveUnits[0];
				}

				if (ability.Data.PivotUnit == PivotUnit.FirstEnemy && _lineController.RightLines[lineIndex].AliveUnits.Count > 0)
				{
					pivotUnit = _lineController.RightLines[lineIndex].AliveUnits[0];
				}
			}

			ability.PivotUnit = pivotUnit;
		}
		
		private void ApplyAbilityToUnit(AbilityCastInstance cast, Unit target)
		{
			var ability = cast.Ability;
			// Stacks are counted by reference to this ability instance in the target's
			// AffectedAbilities. With MaxStackAmount 2 and two entries already present, the unit
			// is skipped: it is not added to the cast or given to the processors. It still appears
			// in the list passed to OnAbilityTriggered.
			if (ability.Data.MaxStackAmount > 0)
			{
				int count = 0;
				foreach (Ability targetAbility in target.AffectedAbilities)
				{
					if (ReferenceEquals(targetAbility, ability))
					{
						count++;
					}
				}

				if (count >= ability.Data.MaxStackAmount)
				{
					return;
				}
			}
			cast.AffectedUnits.Add(target);
			target.ApplyAbility(ability);
			
			Debug.Log($"Ability <color=#FFD600>{ability.Data.Name}</color> appllied to <color=#A1FF83>{target.Name}</color>");

			foreach (AbilityProcessors.AbilityProcessor processor in _abilityProcessors)
			{
				processor.Apply(ability, target);
			}
		}

		private void OnUnitDamagedOtherUnit(CombatPair combatPair)
		{
			// On attack, the attacker's ability is offered only the defender, on the attacker's
			// line.
			if (combatPair.Attacker.Ability != null && combatPair.Attacker.Ability.Data.Trigger == Trigger.OnAttack)
			{
				TriggerAbility(combatPair.Attacker.Ability, combatPair.Defender, combatPair.Attacker.LineIndex);
			}
		}

		private void OnUnitSpawned(Unit unit, Line line)
		{
			// Spawn and death triggers offer every active unit and let the filters choose the
			// targets.
			if (unit.Ability != null && unit.Ability.Data.Trigger == Trigger.OnSpawn)
			{
				TriggerAbility(unit.Ability, Simulation.ActiveUnits, line.Index);
			}
		}

		private void OnUnitKilled(Unit unit)
		{
			if (unit.Ability != null && unit.Ability.Data.Trigger == Trigger.OnDeath)
			{
				TriggerAbility(unit.Ability, Simulation.ActiveUnits, unit.LineIndex);
			}
		}
	}
}
