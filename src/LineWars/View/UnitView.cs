/*
 * Pooled on-screen view of one simulation Unit on a battle line. Init caches the animator, the
 * animation hashes and a health bar. SetVisuals resets the view for a new unit, ListenToUnitEvents
 * links the unit's combat, health and ability events to animations and effects, and SetLine picks
 * the x span the unit walks across. Each frame, Update eases the view toward the x derived from
 * Unit.Position and switches between the walk and idle clips.
 */
using System.Collections.Generic;
using LineWars.Model;
using LineWars.Utils;
using SwiftSpriteAnimator;
using UnityEngine;
using UnityEngine.Events;

namespace LineWars.View
{
	public class UnitView : PooledObject<UnitView>, IDragable
	{
		public float DebugSize;

		public SpriteRenderer MainSprite;

		/// <summary>
		/// Holds one aura view per active ability; ContainsKey guards each Add, so a repeated
		/// ability does not get a second aura.
		/// </summary>
		private readonly Dictionary<Ability, AuraView> _auraDict = new Dictionary<Ability, AuraView>(5);

		public short Direction { get; set; }

		public Unit Unit { get; private set; }
		public LineView Line { get; private set; }

		public override UnitView Object => this;
		public HealthBarView HealthBarView { get; private set; }

		public ProjectileViewPool ProjectileViewPool { get; set; }

		public Vector3 OriginalPosition { get; set; }
		public SpriteAnimator Animator => _anim;
		/// <summary>
		/// Hides Component.transform with a copy cached in Init; OnValidate and OnDrawGizmos fill
		/// it themselves when it is still null.
		/// </summary>
		public Transform transform { get; private set; }

		public int MeleeAttackHash { get; private set; }
		public int RangedAttackHash { get; private set; }
		public int IdleHash { get; private set; }
		public int MovingHash { get; private set; }
		public int SpellCastHash { get; private set; }

		[SerializeField] private SpriteEffect _damageEffect;

		public Transform HealthBarPosition;
		[SerializeField] private Transform _projectileShootPoint;
		[SerializeField] private Transform _hitEffectPoint;

		[SerializeField] private SpriteAnimator _healAnim;

		public SpriteAnimation DeathAnimation;
		private SpriteAnimator _anim;

		private bool _isMoving;
		private bool _isGhost;
		private bool _dead;
		private bool _hasMeleeRangedAnimation;
		private bool _hasRangeAnimation;

		private UnitView _targetUnit;
		private float _attackStartTime;
		/// <summary>
		/// World x of this unit's own spawn point and of the opposing one, set by SetLine and used
		/// as the two ends of the walk.
		/// </summary>
		private float _startPoint;
		private float _targetPoint;
		private bool _hasBeenSetUp;
		private FlippableRoot _flippable;
		private TrailBehaviour _speedTrail;
		private float _prevPosX;
		public FlippableRoot Flippable => _flippable;

		GameObject IDragable.gameObject => base.gameObject;

		/// <summary>
		/// Editor callback that fills an empty HealthBarPosition from a child named "hp Position".
		/// </summary>
		private void OnValidate()
		{
			if (HealthBarPosition == null)
			{
				if (transform == null) transform = base.transform;
				var healthBarPosition = transform.Find("hp Position");
				if (healthBarPosition != null) HealthBarPosition = healthBarPosition;
			}
		}

		public override void Init()
		{
			base.Init();
			transform = base.transform;
			// HealthBarPosition must already be assigned, because the new health bar is parented
			// to it at local zero.
			HealthBarView = Instantiate(BaseConfig<PrefabConfig, GameObject>.Find("HealthBar View")
				.GetComponent<HealthBarView>());
			HealthBarView.transform.SetParent(HealthBarPosition);
			HealthBarView.transform.localPosition = Vector3.zero;

			_anim = GetComponentInChildren<SpriteAnimator>();
			MeleeAttackHash = SpriteAnimator.GetHash("MeleeAttack");
			RangedAttackHash = SpriteAnimator.GetHash("RangeAttack");
			MovingHash = SpriteAnimator.GetHash("Walk");
			IdleHash = SpriteAnimator.GetHash("Idle");
			SpellCastHash = SpriteAnimator.GetHash("SpellCast");
			// True only when both the MeleeAttack and RangeAttack clips exist; StartAttack uses it
			// to pick the clip when a unit that is not melee-only makes a melee hit.
			_hasMeleeRangedAnimation =
				_anim.Animations.Find(a => a.name == "MeleeAttack") != null &&
				_anim.Animations.Find(a => a.name == "RangeAttack") != null;

			_hasRangeAnimation = _anim.Animations.Find(a => a.name == "RangeAttack") != null;

			_flippable = GetComponent<FlippableRoot>();
		}

		/// <summary>
		/// Resets a pooled view for a new unit: full health bar, visible sprite, idle clip, flipped
		/// when on the enemy side, and no auras. Handlers are removed from the previous Unit before
		/// the field is replaced; subscribing to the new unit is left to ListenToUnitEvents.
		/// </summary>
		public void SetVisuals(Unit unit)
		{
			HealthBarView.archetypeIcon.sprite = UnitsConfig.GetArchetypeIcon(unit.Archetype);
			HealthBarView.Set(1);
			HealthBarView.gameObject.SetActive(true);
			MainSprite.gameObject.SetActive(true);
			SetAsGhost(false);
			_anim.PlayAnimation(IdleHash);
			_isMoving = false;
			_flippable.Flipped = unit.Side != Game.Current.PlayerSide;
			_dead = false;
			_hasBeenSetUp = true;
			Unsubscribe();
			// Random.Range with ints excludes the maximum, which gives a sorting order from 0 to
			// 99 within the Units layer.
			MainSprite.sortingOrder = Random.Range(0, 100);
			MainSprite.sortingLayerID = SortingLayer.NameToID("Units");
			Unit = unit;
			foreach (var abilityAuraView in _auraDict)
			{
				abilityAuraView.Value.gameObject.SetActive(false);
				abilityAuraView.Value.transform.SetParent(null);
			}

			if (_speedTrail)
			{
				_speedTrail.Return();
				_speedTrail = null;
			}
			
			_auraDict.Clear();
		}

		private void Unsubscribe()
		{
			if (Unit != null)
			{
				Unit.OnAttackStarted -= StartAttack;
				Unit.OnProjectileShot -= ShootProjectile;
				Unit.OnTookDamage -= OnTookDamage;
				Unit.OnDealDamage -= OnDealDamage;
				Unit.OnManaEmitted -= OnManaEmitted;
				Unit.OnCurrentHPChanged -= OnCurrentHPChanged;
				Unit.OnSpellCasted -= OnSpellCast;
				Unit.OnAbilityApplied -= OnAbilityApplied;
				Unit.OnAbilityRemoved -= OnAbilityRemoved;
			}
		}

		public void SnapToTargetPosition()
		{
			transform.position = GetTargetPos(transform.position);
			_anim.PlayAnimation(IdleHash);
			_prevPosX = transform.position.x;
		}

		/// <summary>
		/// Unsubscribe runs first, so the view never listens to two units at once, and calling this
		/// twice for the same unit still leaves only one set of handlers.
		/// </summary>
		public void ListenToUnitEvents(Unit unit)
		{
			Unsubscribe();
			unit.OnAttackStarted += StartAttack;
			unit.OnProjectileShot += ShootProjectile;
			unit.OnTookDamage += OnTookDamage;
			unit.OnDealDamage += OnDealDamage;
			unit.OnManaEmitted += OnManaEmitted;
			unit.OnCurrentHPChanged += OnCurrentHPChanged;
			unit.OnSpellCasted += OnSpellCast;
			unit.OnAbilityApplied += OnAbilityApplied;
			unit.OnAbilityRemoved += OnAbilityRemoved;
			Unit = unit;
		}

		/// <summary>
		/// Finds the ability's container by name and shows an aura only when the container has an
		/// aura view and none is shown for this ability yet; the aura is parented to the unit, so
		/// it follows it.
		/// </summary>
		private void OnAbilityApplied(Ability a)
		{
			var container = BaseConfig<AbilityConfig, AbilityContainer>.Find(a.Data.Name);
			if (container.AuraView && !_auraDict.ContainsKey(a))
			{
				var auraView = container.AuraView.Pick();
				auraView.transform.SetParent(transform);
				auraView.transform.position = transform.position;
				_auraDict.Add(a, auraView);
			}
		}

		/// <summary>
		/// Removing the entry lets a later application of the same ability show an aura again.
		/// </summary>
		private void OnAbilityRemoved(Ability a)
		{
			if (_auraDict.ContainsKey(a))
			{
				var auraView = _auraDict[a];
				auraView.transform.SetParent(null);
				auraView.ResetObject();
				auraView.gameObject.SetActive(false);
				_auraDict.Remove(a);
			}
		}

		private void OnDealDamage(bool isMelee)
		{
			if (isMelee) _damageEffect.Play(_hitEffectPoint.position, Flippable.Flipped);
		}

		private void OnSpellCast()
		{
			_anim.PlayAnimation(SpellCastHash);
		}

		/// <summary>
		/// Unit must be set first, because its side sets the direction: a player-side unit walks
		/// from the player camp spawn to the enemy camp spawn, and an enemy unit walks the other
		/// way.
		/// </summary>
		public void SetLine(LineView line)
		{
			Line = line;

			_startPoint = Unit.Side == Game.Current.PlayerSide
				? line.PlayerCampView.SpawnPoint.position.x
				: line.EnemyCampView.SpawnPoint.position.x;

			_targetPoint = Unit.Side == Game.Current.PlayerSide
				? line.EnemyCampView.SpawnPoint.position.x
				: line.PlayerCampView.SpawnPoint.position.x;
		}

		private void OnManaEmitted(int amount)
		{
			var cardView = CardViewFactory.Instance.GetCardView(Unit.ParentCard);
			if (cardView)
				ManaStarsSystem.Instance.SpawnStar(this, cardView);
		}

		public void Update()
		{
			if (_hasBeenSetUp)
				ProcessMovement();
		}

		private void OnEnable()
		{
			_isMoving = false;
		}

		/// <summary>
		/// Only a view that has had a unit drops its handlers and auras, and it stops moving until
		/// SetVisuals runs again.
		/// </summary>
		private void OnDisable()
		{
			if (Unit != null)
			{
				Unsubscribe();
				_auraDict.Clear();
				_hasBeenSetUp = false;
			}
		}

		public void Place(Vector3 point)
		{
			_prevPosX = point.x;
			transform.position = point;
		}

		private void OnDrawGizmos()
		{
			var lineView = FindObjectOfType<LineView>();
			if (lineView != null)
			{
				if (transform == null) transform = base.transform;
				var playerPoint = lineView.PlayerCampView.SpawnPoint.position.x;
				var enemyPoint = lineView.EnemyCampView.SpawnPoint.position.x;
				// Remap receives DebugSize with the input range 0 to 10000 and the output range 0
				// to the distance between the two spawn points, and the result is drawn as the
				// bar's width.
				var size = Helper.Remap(DebugSize, 0, 10000, 0, enemyPoint - playerPoint);
				Gizmos.color = new Color(0, 0.8f, 0.2f, 0.75f);
				Gizmos.DrawCube(transform.position, new Vector3(size, 0.1f, 1f));
			}
		}

		private void OnTookDamage()
		{
		}

		public void Die()
		{
			// The guard turns repeated calls, such as further HP changes at or below zero, into
			// no-ops.
			if (_dead) return;
			_dead = true;
			HealthBarPosition.gameObject.SetActive(false);
			_anim.PlayAnimation(DeathAnimation);
			// The half-second delay keeps the death animation visible before Disable hides the
			// object, which also triggers OnDisable.
			Invoke(nameof(Disable), 0.5f);
		}

		private void Disable()
		{
			foreach (var keyValuePair in _auraDict)
			{
				keyValuePair.Value.gameObject.SetActive(false);
				keyValuePair.Value.transform.SetParent(null);
			}

			if (_speedTrail != null)
			{
				_speedTrail.Return();
				_speedTrail = null;
			}
			
			_auraDict.Clear();
			gameObject.SetActive(false);
		}

		private void OnCurrentHPChanged()
		{
			if (!_hasBeenSetUp) return;
			// Float division gives the bar fill; for example, 30 of 40 HP gives 0.75, and if the
			// bar showed 0.5 the heal animation plays first.
			var currentHPNormalized = (float) Unit.CurrentHp / Unit.MaxHp;
			if (HealthBarView.CurrentHp < currentHPNormalized) _healAnim.Play();
			HealthBarView.Set(currentHPNormalized);
			if (Unit.CurrentHp <= 0) Die();
		}


		/// <summary>
		/// Melee by a melee-only unit always uses MeleeAttack. Melee by any other unit uses
		/// MeleeAttack only when both clips exist, and RangeAttack otherwise. Ranged attacks use
		/// RangeAttack when it exists, and MeleeAttack otherwise. The defender's view is stored for
		/// ShootProjectile.
		/// </summary>
		private void StartAttack(CombatPair pair)
		{
			var target = pair.Defender;
			_targetUnit = GameViewSignleton<BattleView>.Instance.GetUnitView(target);

			if (pair.IsMelee)
			{
				if (!pair.Attacker.MeleeOnly)
				{
					if (_hasMeleeRangedAnimation)
						_anim.PlayAnimation(MeleeAttackHash);
					else
						_anim.PlayAnimation(RangedAttackHash);
				}
				else
				{
					_anim.PlayAnimation(MeleeAttackHash);
				}
			}
			else
			{
				if (_hasRangeAnimation)
					_anim.PlayAnimation(RangedAttackHash);
				else
					_anim.PlayAnimation(MeleeAttackHash);
			}
		}

		/// <summary>
		/// Aims at the _targetUnit stored by the latest StartAttack, so an attack must have started
		/// before the projectile is shot.
		/// </summary>
		private void ShootProjectile(Projectile projectile)
		{
			var projectileView = ProjectileViewPool.Pick();
			projectileView.transform.position = _projectileShootPoint.position;
			projectileView.Shoot(_projectileShootPoint.position, this, _targetUnit, projectile, _flippable.Flipped);
		}

		/// <summary>
		/// A ghost is fully transparent and has its health bar hidden; while ghosted,
		/// ProcessMovement only fades the colour back toward white and does not move the unit.
		/// </summary>
		public void SetAsGhost(bool ghost)
		{
			HealthBarPosition.gameObject.SetActive(!ghost);
			MainSprite.color = ghost ? new Color(1f, 1f, 1f, 0) : Color.white;
			_isGhost = ghost;
		}

		private bool IsPlayingAttackAnimation()
		{
			return _anim.CurrentAnimationHash == MeleeAttackHash || _anim.CurrentAnimationHash == RangedAttackHash;
		}

		private Vector3 GetTargetPos(Vector3 current)
		{
			// Remap receives Unit.Position with the range 0 to the line length and the span from
			// _startPoint to _targetPoint; y and z keep their current values.
			var targetX = Helper.Remap(Unit.Position, 0, Game.Current.Simulation.Config.LineLength, _startPoint,
				_targetPoint);
			return new Vector3(targetX, current.y, current.z);
		}

		private void ProcessMovement()
		{
			if (_dead) return;

			if (_isGhost)
			{
				MainSprite.color = Color.Lerp(MainSprite.color, Color.white, Time.deltaTime * 2);
				return;
			}

			var pos = transform.position;
			var targetPos = GetTargetPos(pos);
			// The factor deltaTime times UnitLerpSpeed closes part of the remaining gap each
			// frame, so the view trails the simulated position and eases in behind it.
			pos = Vector3.Lerp(pos, targetPos, Time.deltaTime * Game.Current.Simulation.Config.UnitLerpSpeed);
			var move = Mathf.Abs(_prevPosX - pos.x) >= 0.0001f;

			transform.position = pos;
			_prevPosX = pos.x;
			// The clip changes only when the moving state flips, and never over an attack clip, so
			// walk and idle never cut an attack short.
			if (move != _isMoving && !IsPlayingAttackAnimation())
			{
				_isMoving = move;
				if (move)
					_anim.PlayAnimation(MovingHash);
				else _anim.PlayAnimation(IdleHash);
			}

			// Overwrites the value just stored, so the next frame compares its eased x with this
			// frame's target x, and the unit reads as moving while it still lags behind its
			// target.
			_prevPosX = targetPos.x;
		}
	}
}
