/*
 * Builds AbilityData configs from plain numbers and strings, turning each text argument into a
 * value of its enum type. Each enum type gets one static EnumParser, which builds its name table
 * once. CreateConfig reads a single name per field, except the unit-state and distance filters,
 * which accept several comma-separated names. EnumParser matches names exactly and
 * case-sensitively. An empty or unknown name falls back to the first entry of Enum.GetValues,
 * which is ordered by value, and an unknown name also logs an error, so a bad name does not throw.
 */
using System.Collections.Generic;
using LineWars.Model;
using UnityEngine;

namespace LineWars.Controller
{
    public static class AbilityConfigConstructor
    {
        /// <summary>
        /// One parser per enum type is created with the class, so every CreateConfig call reuses
        /// the same name table.
        /// </summary>
        private static readonly EnumParser<LineWars.Model.ValueType> AbilityValueTypeParser = new EnumParser<LineWars.Model.ValueType>();
        private static readonly EnumParser<LineWars.Model.TargetStat> AbilityTargetStatParser = new EnumParser<LineWars.Model.TargetStat>();
        private static readonly EnumParser<LineWars.Model.Trigger> AbilityTriggerParser = new EnumParser<LineWars.Model.Trigger>();
        private static readonly EnumParser<LineWars.Model.SideFilter> AbilityOwnerFilterParser = new EnumParser<LineWars.Model.SideFilter>();
        private static readonly EnumParser<LineWars.Model.AbilityEffect> AbilityEffectParser = new EnumParser<LineWars.Model.AbilityEffect>();
        private static readonly EnumParser<LineWars.Model.PivotUnit> PivotUnitParser = new EnumParser<LineWars.Model.PivotUnit>();
        private static readonly EnumParser<LineWars.Model.StackType> StackTypeParser = new EnumParser<LineWars.Model.StackType>();
        
		private static readonly EnumParser<LineWars.Model.CastType> AbilityCastTypeParser = new EnumParser<LineWars.Model.CastType>();
		private static readonly EnumParser<LineWars.Model.UnitStateFilter> AbilityUnitStateFilterParser = new EnumParser<LineWars.Model.UnitStateFilter>();
		private static readonly EnumParser<LineWars.Model.LineFilter> AbilityLineFilterParser = new EnumParser<LineWars.Model.LineFilter>();
		private static readonly EnumParser<LineWars.Model.QueueFilter> AbilityQueueFilterParser = new EnumParser<LineWars.Model.QueueFilter>();
		private static readonly EnumParser<LineWars.Model.DistanceFilter> AbilityDistanceFilterParser = new EnumParser<LineWars.Model.DistanceFilter>();
		private static readonly EnumParser<LineWars.Model.StatFilter> AbilityStatFilterParser = new EnumParser<LineWars.Model.StatFilter>();
		
        public static AbilityData CreateConfig(
            string name, 
            int chance, 
            int duration, 
            int value, 
            int distance, 
            int queueValue, 
            int cooldown, 
            int maxTriggerAmount,
            int maxStackAmount,
			string castType,
			string stateFilter,
			string lineFilter,
			string queueFilter,
			string distanceFilter,
			string abilityStatFilter,
			string valueType,
			string targetStat,
			string trigger, 
			string sideFilter,
			string effect, 
			string pivotUnit, 
			string stackType)
        {
            // stateFilter and distanceFilter go through GetValues, so a list like "X, Y" yields
            // two entries. Every other enum field takes a single name, so a comma-separated value
            // there is an unknown name and falls back with an error.
            var abilityData = new AbilityData()
            {
                Name =  name,
                Chance = chance,
                Duration = duration,
                Value = value,
                Distance = distance,
                QueueValue = queueValue,
                Cooldown = cooldown,
                MaxStackAmount = maxStackAmount,
                CastType = AbilityCastTypeParser[castType],
                MaxTriggerAmount = maxTriggerAmount,
                UnitStateFilter = AbilityUnitStateFilterParser.GetValues(stateFilter),
                
                LineFilter = AbilityLineFilterParser[lineFilter],
                QueueFilter = AbilityQueueFilterParser[queueFilter],
                DistanceFilter = AbilityDistanceFilterParser.GetValues(distanceFilter),
                StatFilter = AbilityStatFilterParser[abilityStatFilter],
                ValueType = AbilityValueTypeParser[valueType],
                TargetStat = AbilityTargetStatParser[targetStat],
                Trigger = AbilityTriggerParser[trigger],
                SideFilter = AbilityOwnerFilterParser[sideFilter],
                Effect = AbilityEffectParser[effect],
                PivotUnit = PivotUnitParser[pivotUnit],
                StackType = StackTypeParser[stackType]
            };

            return abilityData;
        }
    }

    public class EnumParser<T>
    {
        private readonly Dictionary<string, T> _dict;
        private readonly T _none;

        public EnumParser()
        {
            // GetNames and GetValues list members in the same order, sorted by value, so index i
            // pairs each name with its own value.
            string[] names = System.Enum.GetNames(typeof(T));
            System.Array values = System.Enum.GetValues(typeof(T));

            _dict = new Dictionary<string, T>(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                _dict.Add(names[i], (T)values.GetValue(i));
            }

            // The fallback is the first value in that order; for an enum whose members start at 0,
            // that is the member with value 0.
            _none = (T)values.GetValue(0);
        }

        public T[] GetValues(string line)
        {
            // With no comma, the whole line is looked up as one name without trimming, so " Aura"
            // is unknown. A null or empty line yields a one-element array holding the fallback,
            // never an empty array.
            if (string.IsNullOrEmpty(line) || !line.Contains(","))
            {
                return new[] {this[line]};
            }

            // Each piece has every space removed, not just trimmed, so "Aura, Instant" gives
            // ["Aura", "Instant"]. An empty piece, as in "A,,B" or with a trailing comma, maps to
            // the fallback without logging.
            string[] keys = line.Split(',');
            T[] values = new T[keys.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                string key = keys[i].Replace(" ", string.Empty);
                values[i] = this[key];
            }

            return values;
        }

        public T this[string key]
        {
            get
            {
                // An empty key counts as "not set" and quietly returns the fallback; only a
                // non-empty unknown name logs an error.
                if (string.IsNullOrEmpty(key))
                {
                    return _none;
                }

                if (!_dict.ContainsKey(key))
                {
                    UnityEngine.Debug.LogError($"Enum not found: {key}. Enum type: {typeof(T).Name}");
                    return _none;
                }

                return _dict[key];
            }
        }
    }
}
