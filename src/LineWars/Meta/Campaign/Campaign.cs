/*
 * Holds a campaign's levels twice, as a list sorted by Order and as a dictionary keyed by Id.
 * Completing a level marks it Completed and makes its Locked successors Available, and successors
 * are resolved by id through the dictionary.
 */
using System.Collections.Generic;

namespace LineWars.Meta.Campaign
{
    public class Campaign
    {
        public readonly string Name;
        public readonly List<Level> AllLevels;

        private readonly Dictionary<string, Level> _levelsDict = new Dictionary<string, Level>();

        public Campaign(string name, IList<Level> levels)
        {
            // An empty list returns early, which leaves Name and AllLevels null and the dictionary
            // empty.
            if (levels.Count == 0)
            {
                return;
            }

            Name = name;

            _levelsDict = new Dictionary<string, Level>(levels.Count);
            AllLevels = new List<Level>(levels.Count);

            for (int i = 0; i < levels.Count; ++i)
            {
                AllLevels.Add(levels[i]);
                // Dictionary.Add throws ArgumentException when two levels share an Id.
                _levelsDict.Add(levels[i].Id, levels[i]);
            }

            // List.Sort is not stable, so levels with equal Order may end up in either relative
            // order.
            AllLevels.Sort((l1, l2) => l1.Order.CompareTo(l2.Order));
        }

        public void CompleteLevel(Level level)
        {
            level.State = LevelState.Completed;
            // Only Locked successors change; those already Available or Completed keep their
            // state.
            foreach (var nextLevel in GetNextLevels(level))
            {
                if (nextLevel.State == LevelState.Locked)
                {
                    nextLevel.State = LevelState.Available;
                }
            }
        }

        public IEnumerable<Level> GetNextLevels(Level level)
        {
            foreach (var nextLevel in level.NextLevels)
            {
                // Ids not found in this campaign are skipped, and the iterator is lazy, so it
                // reads the dictionary only when enumerated.
                if (_levelsDict.ContainsKey(nextLevel))
                {
                    yield return _levelsDict[nextLevel];
                }
            }
        }

        public IEnumerable<Level> GetNextLevels(Level level, LevelState state)
        {
            foreach (var nextLevel in level.NextLevels)
            {
                if (!_levelsDict.ContainsKey(nextLevel))
                    continue;
                Level l = _levelsDict[nextLevel];
                if (l.State == state)
                {
                    yield return l;
                }
            }
        }
    }
}
