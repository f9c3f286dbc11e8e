/*
 * Animates a spell as a projectile that falls from 10 units above its target to the target over
 * the input delay, then plays the cast effect there. The projectile is detached from the view
 * while it falls and put back under it when the fall ends or when pools are cleaned up.
 */
using LineWars.Model;
using LineWars.Utils;
using System.Collections;
using UnityEngine;

namespace LineWars.View
{
    public class DropSpellView : SpellView
    {
        [SerializeField] private Transform _projectile;

        private Vector3 _target;
        public override void Init()
        {
            base.Init();
            _projectile.gameObject.SetActive(false);

            // Re-parents the projectile when pools are cleaned, so it is not left loose in the
            // scene mid-fall.
            PoolManager.Instance.OnCleanUp += OnCleanUp;
        }

        void OnCleanUp()
        {
            _projectile.SetParent(transform);
        }

        public override void StartSpellAnimation(Vector3 target, Spell spell, InputNode input)
        {
            _projectile.SetParent(null);
            _projectile.gameObject.SetActive(true);
            gameObject.SetActive(true);
            _target = target;
            StartCoroutine(DroppingRoutine());
        }

        IEnumerator DroppingRoutine()
        {
            Vector3 startPos = _target + new Vector3(0, 10, 0);
            float t = 0;

            while (t <= 1)
            {
                // Dividing the progress per frame by InputDelay makes the landing line up with the
                // delayed input; Lerp clamps the last step that passes 1.
                t += Time.deltaTime / Game.Current.InputDelay;
                _projectile.position = Vector3.Lerp(startPos, _target, t);
                yield return null;
            }

            _projectile.gameObject.SetActive(false);
            CastEffect.Play(_target, false);
            _projectile.SetParent(transform);
        }
    }
}
