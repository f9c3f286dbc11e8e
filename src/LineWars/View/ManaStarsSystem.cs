/*
 * Animates mana stars flying from a unit to a card's spell mana point. Stars are taken from the
 * pool by SpawnStar and moved every frame while the source unit's mana-star timer runs. A star is
 * deactivated once the timer reaches its fly time.
 */
using System.Collections.Generic;
using LineWars.Model;
using LineWars.Utils;
using UnityEngine;

namespace LineWars.View
{
    public class ManaStarsSystem : Singleton<ManaStarsSystem>
    {
        [SerializeField]
        private AnimationCurve _flyCurve;
        [SerializeField]
        private AnimationCurve _jumpCurve;
        [SerializeField]
        private ManaStarPool _starPool;

        /// <summary>
        /// Stars currently in flight. ResetState and Update deactivate them and drop them from this
        /// list.
        /// </summary>
        private readonly List<ManaStar> _activeStars = new List<ManaStar>(100);
        
        public void ResetState()
        {
            foreach (var star in _activeStars) {
                star.gameObject.SetActive(false);
            }
            _activeStars.Clear();
        }
        
        /// <summary>
        /// The star starts at the unit's current position. Its progress is read later from the
        /// source unit's timer, not kept on the star.
        /// </summary>
        public void SpawnStar(UnitView origin, CardView target)
        {
            var star = _starPool.Pick();
            star.transform.position = origin.transform.position;
            star.SourceUnit = origin;
            star.StartPoint = origin.transform.position;
            star.TargetPoint = target.SpellManaPoint;
            _activeStars.Add(star);
        }
        
        private void Update()
        {
            for (int i = 0; i < _activeStars.Count; i++) {
                var star = _activeStars[i];
                // Progress comes from the unit's integer timer values. For example, 15 of 30 gives
                // t = 0.5.
                var t = (float)star.SourceUnit.Unit.ManaStarCurrentTime / star.SourceUnit.Unit.ManaStarFlyTime;
                var pos = Vector3.Lerp(star.StartPoint, star.TargetPoint, _flyCurve.Evaluate(t));
                pos.y += _jumpCurve.Evaluate(t);
                // The star eases toward the curve position instead of snapping to it, which
                // smooths out frames where the timer does not advance.
                star.transform.position = Vector3.Lerp(star.transform.position, pos, Time.deltaTime * 30);
                if (t >= 1) {
                    // Removing the star shifts later items down one place, so the index is stepped
                    // back to avoid skipping the next star.
                    _activeStars.Remove(star);
                    i--;
                    star.gameObject.SetActive(false);
                }
            }
        }
    }
}
