/*
 * Moves units along paired left and right lanes each frame, stops them at weapon range or on
 * contact, starts combats, and ends the match when lanes are captured. Each lane index has one
 * Line per side, and every unit's Position is counted from its own side's start, so comparing
 * opposing units always goes through Length minus the other unit's position. OnUpdate runs
 * ProcessUnits for each lane index: the left side moves, is clamped and attacks, then the right
 * side does the same, and afterwards dead units are dropped and order stats refreshed. A unit
 * reaching the far end captures the opposing Line, which wipes that lane and runs the PvE or PvP
 * win check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LineWars.Model;

namespace LineWars.Controller
{
    public class LineController : SimulationListener
    {
        /// <summary>
        /// Both lists are filled in index order in the constructor, so LeftLines[i] and
        /// RightLines[i] are the two sides of lane i.
        /// </summary>
        public readonly List<Line> LeftLines;
        public readonly List<Line> RightLines;
        private readonly BattleController _battleController;
        private readonly int _redLineLength;
        /// <summary>
        /// Scratch list shared by GetUnits and GetAllUnits; each call clears it, so a returned list
        /// is overwritten by the next call to either method and must be copied if it is kept.
        /// </summary>
        private readonly List<Unit> _unitBuffer = new(100);
        private readonly bool _isPVE;

        /// <summary>
        /// Worked example with speed 3 and FrameRate 10: Fast moves (int)(3 * 2 * 10) = 60 per
        /// frame, Slow moves (int)(3 * 0.3 * 10) = 9.
        /// </summary>
        private const float FAST_SPEED_MULTIPLIER = 2f;
        private const float SLOW_SPEED_MULTIPLIER = 0.3f;

        public LineController(Simulation simulation, int lineAmount, ushort length, int redLineLength,
            BattleController battleController, bool isPVE) : base(simulation)
        {
            _isPVE = isPVE;
            _redLineLength = redLineLength;
            _battleController = battleController;
            Length = length;
            LeftLines = new List<Line>(lineAmount);
            RightLines = new List<Line>(lineAmount);
            for (int i = 0; i < lineAmount; i++)
            {
                // Index matches the list slot, which GetOppositeLine and GetLine rely on; the two
                // lines of a lane also reference each other through OppositeLine.
                var left = new Line(BattleSide.Left) { Index = i };
                var right = new Line(BattleSide.Right) { Index = i };
                left.OppositeLine = right;
                right.OppositeLine = left;
                LeftLines.Add(left);
                RightLines.Add(right);
            }
        }

        public ushort Length { get; private set; }

        /// <summary>
        /// Scans from lane 0 and returns the first index whose line on this side is not occupied,
        /// or -1 when every line of that side is occupied.
        /// </summary>
        public int GetActiveLineIndex(BattleSide side)
        {
            var lines = side == BattleSide.Left ? LeftLines : RightLines;
            for (int i = 0; i < lines.Count; i++)
            {
                if (!lines[i].Occupied)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Interleaves left and right units pairwise, then adds the rest of the longer line.
        /// </summary>
        public List<Unit> GetUnits(int lineIndex)
        {
            // Clearing first keeps only this lane in the result; for example left A, B, C and
            // right X give A, X, B, C.
            _unitBuffer.Clear();
            // The bound is the longer of the two alive lists, and the per-side checks below skip
            // the side that has run out.
            for (int i = 0; i < Math.Max(LeftLines[lineIndex].AliveUnits.Count, RightLines[lineIndex].AliveUnits.Count); i++)
            {
                if (i < LeftLines[lineIndex].AliveUnits.Count) _unitBuffer.Add(LeftLines[lineIndex].AliveUnits[i]);
                if (i < RightLines[lineIndex].AliveUnits.Count) _unitBuffer.Add(RightLines[lineIndex].AliveUnits[i]);
            }

            return _unitBuffer;
        }

        public List<Unit> GetAllUnits(BattleSide side)
        {
            _unitBuffer.Clear();
            for (int i = 0; i < LeftLines.Count; i++)
            {
                // LeftLines.Count serves as the lane count for both sides because the constructor
                // creates the same number of lines per side.
                var line = GetLine((short)i, side);
                _unitBuffer.AddRange(line.AliveUnits);
            }

            return _unitBuffer;
        }

        /// <summary>
        /// Removing shifts the next unit into slot i, so the index steps back to check it too.
        /// </summary>
        private void RemoveDeadUnits(IList<Unit> units)
        {
            // PositionIndex is written before the alive check, so after a removal the unit shifted
            // into slot i is renumbered with its new slot.
            for (int i = 0; i < units.Count; i++)
            {
                var unit = units[i];
                unit.PositionIndex = i;
                if (!unit.Alive)
                {
                    units.Remove(unit);
                    i--;
                }
            }
        }

        /// <summary>
        /// Calculates and sets positional stats of the given units
        /// </summary>
        private void SetUnitsPositionStats(IList<Unit> units)
        {
            // Index 0 is the unit furthest forward, because new units are appended at the back at
            // a negative position.
            for (int i = 0; i < units.Count; i++)
            {
                var unit = units[i];
                unit.IsFirst = i == 0;
                unit.IsLast = i == units.Count - 1;
                unit.PositionIndex = i;
                // DistanceToUnitBehind is taken against index i - 1 and DistanceToUnitInFront
                // against index i + 1, each as the later index's Position minus Extends minus the
                // earlier index's Position plus Extends; -1 marks a missing neighbour.
                unit.DistanceToUnitBehind = i > 0 ? unit.Position - unit.Extends - (units[i - 1].Position + units[i - 1].Extends) : -1;
                unit.DistanceToUnitInFront = i < units.Count - 1 ? units[i + 1].Position - units[i + 1].Extends - (unit.Position + unit.Extends) : -1;
            }
        }

        /// <summary>
        /// One pass per lane index; every ProcessUnits call also cleans up all lanes, not only the
        /// pair it is given.
        /// </summary>
        protected override void OnUpdate(int frame)
        {
            for (int i = 0; i < LeftLines.Count; i++)
            {
                ProcessUnits(LeftLines[i], RightLines[i]);
            }
        }

        protected override void OnInputExecuted(InputNode input)
        {
        }

        /// <summary>
        /// Runs after every forward step; the unit stops once its front edge reaches Length, e.g.
        /// with Length 1000 and Extends 20 once Position is 980 or more.
        /// </summary>
        private void CheckUnitFinish(Unit unit)
        {
            if (unit.Position < Length - unit.Extends)
            {
                return;
            }

            unit.Velocity = 0;
            // A unit reaching the end captures the other side's line of the same lane, so a Right
            // unit marks LeftLines[LineIndex] as occupied.
            var line = unit.Side == BattleSide.Right ? LeftLines[unit.LineIndex] : RightLines[unit.LineIndex];
            // Capture happens once, and only after the defending line has no alive units left;
            // until then the unit waits at the end with zero velocity.
            if (line.Occupied || line.AliveUnits.Count > 0)
            {
                return;
            }

            line.Occupied = true;
            EventManager.InvokeLineOccupied(line);
            // The lane is wiped after the event is raised, and the win check then sees the new
            // Occupied flag.
            KillAllUnitsOnLine(line.Index);
            CheckWinCondition();
        }

        /// <summary>
        /// Calculates distance between the units using their own side position
        /// </summary>
        public static int GetDistance(Unit a, Unit b, int lineLength)
        {
            // Example with lineLength 1000: a Left unit at 300 and a Right unit at 600 give 300 -
            // (1000 - 600) = -100, returned as 100.
            int dist = 0;
            if (a.Side == b.Side)
            {
                dist = a.Position - b.Position;
            }
            else if (a.Side == BattleSide.Left)
            {
                // The other side's position is mirrored into this side's frame as lineLength minus
                // its Position.
                dist = a.Position - (lineLength - b.Position);
            }
            else
            {
                dist = b.Position - (lineLength - a.Position);
            }

            if (dist < 0)
            {
                dist = -dist;
            }

            return dist;
        }

        /// <summary>
        /// Calculates distance between the units using their own side position and extends
        /// </summary>
        public static int GetBoundsDistance(Unit a, Unit b, int lineLength)
        {
            int dist = 0;
            var closest = a;
            var furthest = b;
            int pA = a.GetRelativePosition(lineLength);
            int pB = b.GetRelativePosition(lineLength);
            // After this swap pA belongs to closest, the unit with the larger relative position.
            if (pA < pB)
            {
                closest = b;
                furthest = a;
                int temp = pA;
                pA = pB;
                pB = temp;
            }

            // Example: pA 500 with Extends 20 and pB 400 with Extends 30 give 500 - 20 - (400 +
            // 30) = 50.
            dist = pA - closest.Extends - (pB + furthest.Extends);
            // Overlapping bounds give a negative gap, which is returned as a positive number as
            // well.
            if (dist < 0)
            {
                dist = -dist;
            }

            return dist;
        }

        /// <summary>
        /// Zeroes the HP of both sides' alive units in this lane and empties both spawn queues, so
        /// no queued unit enters it later.
        /// </summary>
        private void KillAllUnitsOnLine(int lineIndex)
        {
            for (int i = 0; i < LeftLines[lineIndex].AliveUnits.Count; i++)
            {
                LeftLines[lineIndex].AliveUnits[i].CurrentHp = 0;
            }

            for (int i = 0; i < RightLines[lineIndex].AliveUnits.Count; i++)
            {
                RightLines[lineIndex].AliveUnits[i].CurrentHp = 0;
            }

            RightLines[lineIndex].SpawnQueue.Clear();
            LeftLines[lineIndex].SpawnQueue.Clear();
        }

        /// <summary>
        /// Counts Alive and Spawning units for particular side
        /// </summary>
        public int GetAliveUnitsCount(BattleSide side)
        {
            // Queued units count here, so a side whose only units are still waiting in spawn
            // queues is not treated as empty by the win check.
            var result = 0;
            var lines = side == BattleSide.Right ? RightLines : LeftLines;
            foreach (var line in lines)
            {
                result += line.AliveUnits.Count;
                result += line.SpawnQueue.Count;
            }

            return result;
        }

        /// <summary>
        /// An occupied RightLines entry means a Left unit broke through, so right-line captures
        /// count for Left. One lane: more captures wins and a tie continues. Two lanes: Left wins
        /// with both right lines taken, Right with one left line taken. Three lanes: two captures
        /// win for either side.
        /// </summary>
        private void CheckWinConditionPVE()
        {
            var rightOccupiedCount = 0;
            var leftOccupiedCount = 0;
            for (int i = 0; i < RightLines.Count; i++)
            {
                var rightLine = RightLines[i];
                var leftLine = LeftLines[i];
                if (rightLine.Occupied)
                {
                    rightOccupiedCount++;
                }

                if (leftLine.Occupied)
                {
                    leftOccupiedCount++;
                }
            }

            if (LeftLines.Count == 1)
            {
                if (rightOccupiedCount > leftOccupiedCount)
                {
                    Simulation.End(BattleSide.Left);
                }
                else if (rightOccupiedCount < leftOccupiedCount)
                {
                    Simulation.End(BattleSide.Right);
                }
            }
            else if (LeftLines.Count == 2)
            {
                if (rightOccupiedCount == 2)
                {
                    Simulation.End(BattleSide.Left);
                }
                else if (leftOccupiedCount == 1)
                {
                    Simulation.End(BattleSide.Right);
                }
            }
            else if (LeftLines.Count == 3)
            {
                if (rightOccupiedCount == 2)
                {
                    Simulation.End(BattleSide.Left);
                }
                else if (leftOccupiedCount == 2)
                {
                    Simulation.End(BattleSide.Right);
                }
            }
        }

        private void CheckWinCondition()
        {
            if (_isPVE)
            {
                CheckWinConditionPVE();
                return;
            }

            // A lane is free while neither of its lines is occupied; nothing is decided while two
            // or more lanes are free.
            var freeLinesCount = 0;
            for (int i = 0; i < RightLines.Count; i++)
            {
                var rightLine = RightLines[i];
                var leftLine = LeftLines[i];
                if (!rightLine.Occupied && !leftLine.Occupied)
                {
                    freeLinesCount++;
                }
            }

            if (freeLinesCount < 2)
            {
                var rightOccupiedCount = 0;
                var leftOccupiedCount = 0;
                for (int i = 0; i < RightLines.Count; i++)
                {
                    var rightLine = RightLines[i];
                    var leftLine = LeftLines[i];
                    if (rightLine.Occupied)
                    {
                        rightOccupiedCount++;
                    }

                    if (leftLine.Occupied)
                    {
                        leftOccupiedCount++;
                    }
                }

                if (rightOccupiedCount < leftOccupiedCount)
                {
                    if (rightOccupiedCount + leftOccupiedCount >= RightLines.Count / 2)
                    {
                        Simulation.End(BattleSide.Right);
                    }
                    else if (GetAliveUnitsCount(BattleSide.Left) == 0)
                    {
                        Simulation.End(BattleSide.Right);
                    }
                }
                else if (rightOccupiedCount > leftOccupiedCount)
                {
                    if (rightOccupiedCount + leftOccupiedCount >= RightLines.Count / 2)
                    {
                        Simulation.End(BattleSide.Left);
                    }
                    else if (GetAliveUnitsCount(BattleSide.Right) == 0)
                    {
                        Simulation.End(BattleSide.Left);
                    }
                }
            }
        }

        private void MoveUnitForward(Unit unit, UnitSpeed speed)
        {
            // A unit in combat keeps its position and velocity for this frame.
            if (unit.IsAttacking)
            {
                return;
            }

            float finalSpeed = unit.Speed.Value;
            if (speed == UnitSpeed.Fast)
            {
                finalSpeed *= FAST_SPEED_MULTIPLIER;
            }
            else if (speed == UnitSpeed.Slow)
            {
                finalSpeed *= SLOW_SPEED_MULTIPLIER;
            }

            unit.CurrentSpeed = speed;
            // Every forward step here is followed by the finish check; the other position changes
            // in this class go straight to SetUnitPosition and cannot capture a line.
            SetUnitPosition(unit, unit.Position + (int)(finalSpeed * FrameRate));
            CheckUnitFinish(unit);
        }

        private void SetUnitPosition(Unit unit, int pos)
        {
            // Velocity is measured from PreviousPosition, which MoveUnits sets at the start of the
            // frame, so after several repositionings in one frame it holds the net movement;
            // ProcessAttack starts a fight only when it is 0.
            unit.Velocity = pos - unit.PreviousPosition;
            unit.Position = pos;
            // The red line covers this side's start up to _redLineLength, including the negative
            // positions where units spawn.
            unit.IsOnRedLine = pos <= _redLineLength;
        }

        private void MoveUnits(List<Unit> units)
        {
            for (int i = 0; i < units.Count; i++)
            {
                var current = units[i];
                current.PreviousPosition = current.Position;
                if (i > 0)
                {
                    var prev = units[i - 1];
                    // Index i - 1 is the unit ahead. With a gap of at least twice one base step
                    // the follower advances that far but stops where its front edge meets the rear
                    // edge of the unit ahead; a closer follower moves at Fast speed through
                    // MoveUnitForward and is clamped afterwards by ClampUnits.
                    var distance = GetBoundsDistance(current, prev, Length);
                    var moveDistance = current.Speed.Value * FrameRate * 2;
                    if (distance >= moveDistance)
                    {
                        var maxDistance = prev.Position - prev.Extends - current.Extends;
                        var limitedDistance = Math.Min(current.Position + moveDistance, maxDistance);
                        if (current.Position + moveDistance == current.PreviousPosition)
                        {
                            current.CurrentSpeed = UnitSpeed.Zero;
                        }
                        else
                        {
                            current.CurrentSpeed = UnitSpeed.Fast;
                        }

                        SetUnitPosition(current, limitedDistance);
                    }
                    else
                    {
                        MoveUnitForward(current, UnitSpeed.Fast);
                    }
                }
                else
                {
                    UnitSpeed speed;
                    // The leading unit runs Fast in the first half of the line and Slow from the
                    // midpoint on, which becomes Normal while BattleController reports it is under
                    // attack; with Length 1000 Slow starts at 500.
                    if (current.Position >= Length / 2)
                    {
                        speed = UnitSpeed.Slow;
                        if (Simulation.BattleController.IsBeingAttacked(current))
                        {
                            speed = UnitSpeed.Normal;
                        }
                    }
                    else
                    {
                        speed = UnitSpeed.Fast;
                    }

                    MoveUnitForward(current, speed);
                }
            }
        }

        private void ProcessAttack(Line attackers, Line defenders)
        {
            if (attackers.AliveUnits.Count > 0 && defenders.AliveUnits.Count > 0)
            {
                for (int i = 0; i < attackers.AliveUnits.Count; i++)
                {
                    var unit = attackers.AliveUnits[i];
                    // Every attacker targets index 0 of the defending line, its foremost unit;
                    // totalLength is that unit's position mirrored into the attacker's frame.
                    var target = defenders.AliveUnits[0];
                    var totalLength = Length - target.Position;

                    // Example: Length 1000, target at 400 with Extends 20, attacker with Extends
                    // 10 and RangeDistance 100: totalLength 600, fighting may start from 470, the
                    // leading non-melee attacker is held at 470, and melee attackers and followers
                    // may close to 570.
                    var startAttackPosition = totalLength - target.Extends - unit.RangeDistance - unit.Extends;
                    bool first = i == 0;
                    var distance = unit.MeleeOnly ? 0 : unit.RangeDistance;
                    if (!first)
                    {
                        distance = 0;
                    }
                    var limitMovePosition = totalLength - target.Extends - unit.Extends - distance;
                    // An attacker past its limit is placed at the limit if that is ahead of where
                    // it began the frame, otherwise back at that start; both branches leave
                    // Velocity at 0, which the combat check below requires.
                    if (unit.Position >= limitMovePosition)
                    {

                        if (limitMovePosition > unit.PreviousPosition)
                        {
                            unit.PreviousPosition = limitMovePosition;
                            unit.CurrentSpeed = UnitSpeed.Zero;
                            SetUnitPosition(unit, limitMovePosition);
                        }
                        else
                        {
                            SetUnitPosition(unit, unit.PreviousPosition);
                        }
                    }

                    // Being in range is not enough, the attacker must also be standing still; the
                    // call is made on every frame where both hold.
                    if (unit.Position >= startAttackPosition && unit.Velocity == 0)
                    {
                        StartFight(unit, target);
                    }
                }
            }
        }

        private void StartFight(Unit attacker, Unit defender)
        {
            _battleController.StartCombat(attacker, defender);
        }

        /// <summary>
        /// Each side is clamped after moving and again after attacking, so neither step leaves it
        /// overlapping its own units or past the enemy front, and the left side acts first within
        /// the frame. Dead units are pruned before the stats are set, so IsFirst, IsLast and
        /// indices describe survivors.
        /// </summary>
        public void ProcessUnits(Line leftLine, Line rightLine)
        {
            MoveUnits(leftLine.AliveUnits);
            ClampUnits(leftLine.AliveUnits, rightLine.AliveUnits);
            ProcessAttack(leftLine, rightLine);
            ClampUnits(leftLine.AliveUnits, rightLine.AliveUnits);
            MoveUnits(rightLine.AliveUnits);
            ClampUnits(rightLine.AliveUnits, leftLine.AliveUnits);
            ProcessAttack(rightLine, leftLine);
            ClampUnits(rightLine.AliveUnits, leftLine.AliveUnits);

            for (int i = 0; i < RightLines.Count; i++)
            {
                RemoveDeadUnits(RightLines[i].AliveUnits);
                RemoveDeadUnits(LeftLines[i].AliveUnits);
                SetUnitsPositionStats(RightLines[i].AliveUnits);
                SetUnitsPositionStats(LeftLines[i].AliveUnits);
            }
        }

        private void ClampUnits(List<Unit> units, List<Unit> enemies)
        {
            for (int i = 0; i < units.Count; i++)
            {
                var current = units[i];
                if (i > 0)
                {
                    var prev = units[i - 1];
                    // A follower may not pass the point where its front edge meets the rear edge
                    // of the unit ahead; e.g. a unit ahead at 300 with Extends 20 and own Extends
                    // 10 cap it at 270.
                    var maxDistance = prev.Position - prev.Extends - current.Extends;
                    if (current.Position > maxDistance)
                    {
                        current.CurrentSpeed = UnitSpeed.Zero;
                        SetUnitPosition(current, maxDistance);
                    }
                }
                else if (enemies.Count > 0)
                {
                    var first = enemies[0];
                    // The leader may not pass the enemy leader's front edge in this side's frame;
                    // with Length 1000, the enemy at 400 with Extends 20 and own Extends 10 the
                    // cap is 570.
                    var totalLength = Length - first.Position;
                    var maxDistance = totalLength - first.Extends - current.Extends;
                    if (current.Position > maxDistance)
                    {
                        current.CurrentSpeed = UnitSpeed.Zero;
                        SetUnitPosition(current, maxDistance);
                    }
                }
            }
        }

        public Line GetOppositeLine(Line line)
        {
            return line.Side == BattleSide.Left ? RightLines[line.Index] : LeftLines[line.Index];
        }

        public Line GetLine(short lineIndex, BattleSide side)
        {
            return side == BattleSide.Left ? LeftLines[lineIndex] : RightLines[lineIndex];
        }

        /// <summary>
        /// A lane counts as occupied when either side's line in it has been captured.
        /// </summary>
        public bool IsOccupied(short lineIndex)
        {
            return RightLines[lineIndex].Occupied || LeftLines[lineIndex].Occupied;
        }
    }
}
