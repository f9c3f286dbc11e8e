/*
 * Shows a pooled projectile following a model Projectile from a shooting unit toward a target
 * unit. Shoot subscribes to the unit's OnProjectileProcess event. Each event for this projectile
 * turns its progress into a target position and angle from curves, and Update eases the view
 * toward them. On arrival it plays a hit effect and deactivates, or plays an explosion animation.
 */
using UnityEngine;
using LineWars.Model;
using LineWars.Utils;
using SwiftSpriteAnimator;

namespace LineWars.View
{
    public class ProjectileView : PooledObject<ProjectileView>
    {
        [SerializeField]
        private AnimationCurve _heightCurve;
        [SerializeField]
        private AnimationCurve _angleCurve;
        [SerializeField]
        private SpriteEffect _hitEffect;
        [SerializeField]
        private Transform _effectPoint;
        [SerializeField]
        private SpriteAnimation _explosionAnimation;

        private Vector3 _start;
        private UnitView _unit;
        private UnitView _target;
        private Projectile _projectile;
        private Vector3 _targetPos;
        private Quaternion _targetRot;
        private FlippableRoot _flippable;
        /// <summary>
        /// Set once the first progress event arrives. Update only moves the view while it is true.
        /// </summary>
        private bool _isProcessing;
        private SpriteAnimator _anim;

        public override ProjectileView Object
        {
            get { return this; }
        }
        public Transform transform { get; private set; }

        public override void Init()
        {
            base.Init();
            _anim = GetComponentInChildren<SpriteAnimator>();
            _flippable = GetComponent<FlippableRoot>();
            transform = base.transform;
        }

        /// <summary>
        /// A pooled view may be reused, so it first leaves the previous shooter's event. It then
        /// removes and re-adds its handler so it is subscribed exactly once. The start angle is
        /// mirrored when flipped.
        /// </summary>
        public void Shoot(Vector3 start, UnitView unit, UnitView target, Projectile projectile, bool flipped)
        {
            if (_unit != null && _unit.Unit != null) {
                _unit.Unit.OnProjectileProcess -= OnProjectileProcessed;
            }
            _projectile = projectile;
            _unit = unit;
            _target = target;
            transform.position = start;
            _start = start;
            _unit.Unit.OnProjectileProcess -= OnProjectileProcessed;
            _unit.Unit.OnProjectileProcess += OnProjectileProcessed;
            _flippable.Flipped = flipped;
            if (_anim) _anim.PlayAnimation(_anim.Animations[0]);
            transform.rotation = Quaternion.Euler(0, 0, _flippable.Flipped ? -_angleCurve.Evaluate(0) : _angleCurve.Evaluate(0));
        }

        private void OnProjectileProcessed(Projectile projectile)
        {
            // A unit fires one event for all of its projectiles, so events for other projectiles
            // are ignored.
            if (projectile != _projectile) return;
            var flightDistance = projectile.TargetPosition - projectile.Start;
            if (flightDistance < 0)
                flightDistance = -flightDistance;
            if (projectile.Position >= projectile.TargetPosition) {
                if (_hitEffect != null) {
                    _hitEffect.Play(_effectPoint.position, _unit.Flippable.Flipped);
                    gameObject.SetActive(false);
                }
                else {
                    _anim.PlayAnimation(_explosionAnimation);
                }
                _isProcessing = false;
                return;
            }
            else if (flightDistance > 0) {
                // Progress is the share of the flight distance already covered. For example, start
                // 10, target 30 and position 15 give 0.25. Height is measured from the start's Y,
                // while X and Z follow the target unit's current position.
                var normalized = (float)(projectile.Position - projectile.Start) / flightDistance;
                normalized = Mathf.Clamp(normalized, 0, 1);
                var targetPos = Vector3.Lerp(_start, _target.transform.position, normalized);
                targetPos.y = _start.y + _heightCurve.Evaluate(normalized);
                _targetPos = targetPos;
                _targetRot = Quaternion.Euler(0, 0, _flippable.Flipped ? -_angleCurve.Evaluate(normalized) : _angleCurve.Evaluate(normalized));
            }
            _isProcessing = true;
        }

        public void Update()
        {
            if (_isProcessing) {
                // Eases toward the latest position and angle instead of snapping, so coarse steps
                // from the model still look smooth.
                transform.position = Vector3.Lerp(transform.position, _targetPos, Time.deltaTime * 20);
                transform.rotation = Quaternion.Lerp(transform.rotation, _targetRot, Time.deltaTime * 30);
            }
        }

        /// <summary>
        /// Unsubscribes when the view is disabled so an inactive view stops reacting to the unit.
        /// </summary>
        private void OnDisable()
        {
            if (_unit != null && _unit.Unit != null)
                _unit.Unit.OnProjectileProcess -= OnProjectileProcessed;
        }
    }
}
