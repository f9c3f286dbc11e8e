/*
 * Static events act as a shared bus between controllers: each Invoke method raises its event only
 * when it has handlers, and handlers run in the order they subscribed. Because the events are
 * static, subscriptions outlive any one controller until RemoveAllListeners detaches every
 * handler.
 */
using System;
using LineWars.Model;

namespace LineWars.Controller
{
    /// <summary>
    /// Handler signatures; CombatEventHandler receives the whole pair, so handlers can read both
    /// attacker and defender.
    /// </summary>
    public delegate void UnitEventHandler(Unit unit);
    public delegate void SpawnEventHandler(Unit unit, Line line);
    public delegate void LineEventHandler(Line line);
    public delegate void SessionEventHandler(BattleSide winner);
    public delegate void CombatEventHandler(CombatPair pair);

    public static class EventManager
    {
        public static event LineEventHandler OnLineOccupied;
        public static event SpawnEventHandler OnUnitSpawned;
        public static event UnitEventHandler OnUnitKilled;
        public static event SessionEventHandler OnSessionEnded;
        public static event CombatEventHandler OnCombatStarted;
        public static event UnitEventHandler OnUnitTookDamage;
        public static event CombatEventHandler OnUnitDamagedOtherUnit;
        public static event Action OnSessionStarted;

        public static void InvokeUnitSpawned(Unit unit, Line line)
        {
            // Raising an event with no handlers would throw NullReferenceException, so each Invoke
            // returns early instead.
            if (OnUnitSpawned == null) return;
            OnUnitSpawned(unit, line);
        }

        public static void InvokeUnitKilled(Unit unit)
        {
            if (OnUnitKilled == null) return;
            OnUnitKilled(unit);
        }

        public static void InvokeLineOccupied(Line line)
        {
            if (OnLineOccupied == null) return;
            OnLineOccupied(line);
        }

        public static void InvokeUnitDamagedOtherUnit(CombatPair pair)
        {
            if (OnUnitDamagedOtherUnit == null) return;
            OnUnitDamagedOtherUnit?.Invoke(pair);

        }
        
        public static void InvokeSessionStarted()
        {
            OnSessionStarted?.Invoke();
        }
        
        public static void InvokeCombatStarted(CombatPair combatPair)
        {
            if (OnCombatStarted == null) return;
            OnCombatStarted(combatPair);
        }

        public static void InvokeUnitTookDamage(Unit unit)
        {
            if (OnUnitTookDamage == null) return;
            OnUnitTookDamage(unit);
        }
        
        public static void InvokeSessionEnded(BattleSide winner)
        {
            if (OnSessionEnded == null) return;
            OnSessionEnded(winner);

        }

        /// <summary>
        /// GetInvocationList returns an array snapshot, so removing handlers while looping over it
        /// is allowed; after each loop the event is null, and all eight events are cleared this
        /// way.
        /// </summary>
        public static void RemoveAllListeners()
        {
            if (OnUnitKilled != null)
            {
                // Each cast matches the event's delegate type, since GetInvocationList yields
                // plain Delegate values.
                foreach (var d in OnUnitKilled.GetInvocationList())
                {
                    OnUnitKilled -= (UnitEventHandler)d;
                }
            }

            if (OnUnitSpawned != null)
            {
                foreach (var d in OnUnitSpawned.GetInvocationList())
                {
                    OnUnitSpawned -= (SpawnEventHandler)d;
                }
            }

            if (OnLineOccupied != null)
            {
                foreach (var d in OnLineOccupied.GetInvocationList())
                {
                    OnLineOccupied -= (LineEventHandler)d;
                }
            }

            if (OnSessionEnded != null)
            {
                foreach (var d in OnSessionEnded.GetInvocationList())
                {
                    OnSessionEnded -= (SessionEventHandler)d;
                }
            }

            if (OnSessionStarted != null)
            {
                foreach (var d in OnSessionStarted.GetInvocationList())
                {
                    OnSessionStarted -= (Action)d;
                }
            }
            
            if (OnCombatStarted != null)
            {
                foreach (var d in OnCombatStarted.GetInvocationList())
                {
                    OnCombatStarted -= (CombatEventHandler)d;
                }
            }
            
            if (OnUnitTookDamage != null)
            {
                foreach (var d in OnUnitTookDamage.GetInvocationList())
                {
                    OnUnitTookDamage -= (UnitEventHandler)d;
                }
            }
            
            if (OnUnitDamagedOtherUnit != null)
            {
                foreach (var d in OnUnitDamagedOtherUnit.GetInvocationList())
                {
                    OnUnitDamagedOtherUnit -= (CombatEventHandler)d;
                }
            }
        }
    }
}
