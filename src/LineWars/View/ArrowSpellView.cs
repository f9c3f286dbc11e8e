/*
 * Animates an arrow volley spell. For each scheduled input of the same side and type on the visual
 * input's line, it asks the ability controller for the units the spell hits. It then flies one
 * pooled arrow from that side's camp spawn point to each hit unit that has a view. Each arrow
 * follows a straight path raised by a height curve and tilted by an angle curve, mirrored for the
 * right side, and each flight lasts the game's input delay.
 */
using System.Collections;
using System.Collections.Generic;
using LineWars.Model;
using LineWars.Utils;
using UnityEngine;

namespace LineWars.View
{
    public class ArrowSpellView : SpellView
    {
        [SerializeField]
        BaseBehaviourPool _arrows;

        [SerializeField]
        AnimationCurve _flyCurve;

        [SerializeField]
        AnimationCurve _angleCurve;

        /// <summary>
        /// Reused buffer handed to FillAbilityTargets for each input, so no new list is made per
        /// cast.
        /// </summary>
        readonly List<Unit> _units = new List<Unit>(10);

        public override void StartSpellAnimation(Vector3 target, Spell spell, InputNode visualInput)
        {
            var inputs = Game.Current.Simulation.GetScheduledInputs(visualInput.Side, visualInput.Type);
            foreach (var input in inputs)
            {
                // Only inputs on the visual input's line are animated.
                if (input.LineIndex != visualInput.LineIndex) continue;

                var ability = spell.Ability;
                Game.Current.Simulation.AbilityController.FillAbilityTargets(ability, _units, input.LineIndex, input.Side);
                foreach (var unit in _units)
                {
                    var unitView = GameViewSignleton<BattleView>.Instance.GetUnitView(unit);
                    if (unitView)
                    {
                        StartCoroutine(ShootingRoutine(input, unitView));
                    }
                }
            }
        }

        IEnumerator ShootingRoutine(InputNode input, UnitView unitView)
        {
            var arrow = _arrows.Pick();
            arrow.Flipped = input.Side == BattleSide.Right;
            var startPos = GameViewSignleton<BattleView>.Instance.Lines[input.LineIndex].GetCamp(input.Side).SpawnPoint.position;
            arrow.transform.position = startPos;
            // Clears any trail left from the arrow's previous flight, including a trail on an
            // inactive child, so it does not streak from its old position.
            arrow.GetComponentInChildren<TrailRenderer>(true)?.Clear();

            var t = 0f;
            while (t <= 1f)
            {
                Vector3 pos = Vector3.Lerp(startPos, unitView.transform.position, t);
                // The curve adds height on top of the straight line, which gives the arc.
                pos.y += _flyCurve.Evaluate(t);
                arrow.transform.position = pos;

                // The angle is negated when flipped, so right-side arrows tilt the mirrored way.
                Quaternion targetRot = Quaternion.Euler(0, 0, arrow.Flipped ?
                    -_angleCurve.Evaluate(t) :
                    _angleCurve.Evaluate(t));

                arrow.transform.rotation = targetRot;

                // Progress is scaled by InputDelay; with a delay of 0.5 s, the flight takes about
                // half a second of scaled time.
                t += Time.deltaTime / Game.Current.InputDelay;
                yield return null;
            }

            // Deactivating the arrow returns it to the pool, since Pick reuses inactive objects.
            arrow.gameObject.SetActive(false);
        }
    }
}
