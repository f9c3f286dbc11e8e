/*
 * Runs unit-versus-unit combat using pooled CombatPair and Projectile objects. StartCombat opens a
 * pair, and each update advances pairs first, then projectiles. A pair waits out its attack delay,
 * starts an attack that is melee or ranged depending on the gap between the units, and after
 * AnimationDelay either deals melee damage at once or fires a projectile carrying its own copy of
 * the pair, repeating after ReloadTime. Once a pair can no longer fight, an after-combat timer
 * runs down before the attacker is freed and the pair returns to the pool.
 */
using System.Collections.Generic;
using LineWars.Model;

namespace LineWars.Controller
{
    public class BattleController : SimulationListener
    {
        /// <summary>
        /// Pairs from this pool serve both as active combat pairs and as projectile copies from
        /// PickPair; each copy goes back when its projectile lands.
        /// </summary>
        private readonly Pool<CombatPair> _combatPairPool;
        private readonly Pool<Projectile> _projectilePool;

        private readonly List<CombatPair> _activeCombatPairs;
        private readonly List<Projectile> _activeProjectiles;

        private readonly ushort _lineLength;

        /// <summary>
        /// Both timers count down by FrameRate each update, so they are in the same units as
        /// FrameRate.
        /// </summary>
        private int _attackDelay = 10;
        private int _afterCombatDelay = 30;

        public BattleController(Simulation simulation, ushort lineLength, int poolCapacity = 100) : base(simulation)
        {
            _lineLength = lineLength;
            _activeCombatPairs = new List<CombatPair>(poolCapacity);
            _activeProjectiles = new List<Projectile>(poolCapacity);
            _combatPairPool = new Pool<CombatPair>(poolCapacity);
            _projectilePool = new Pool<Projectile>(poolCapacity);
        }

        protected override void OnUpdate(int frame)
        {
            ProcessCombatPairs();
            ProcessProjectiles();
        }

        protected override void OnInputExecuted(InputNode input)
        {
        }

        private void ProcessCombatPairs()
        {
            bool shouldRemove = false;
            for (var i = 0; i < _activeCombatPairs.Count; i++)
            {
                var pair = _activeCombatPairs[i];

                if (!pair.CanCombat)
                {
                    if (pair.AfterCombatDelayTimer > 0)
                    {
                        // Only pairs that can no longer fight count down here; when the timer
                        // crosses zero the attacker is released and may start a new combat.
                        pair.AfterCombatDelayTimer -= FrameRate;
                        if (pair.AfterCombatDelayTimer <= 0)
                        {
                            pair.Attacker.IsAttacking = false;
                            shouldRemove = true;
                        }
                    }

                    continue;
                }

                ProcessCombatPair(pair);
            }

            if (shouldRemove)
            {
                // The predicate matches the condition that set shouldRemove, so pairs still
                // counting down are kept. The removed ones go back to the pool only here, so a
                // projectile shot during the loop never takes a pair that is still listed.
                _activeCombatPairs.FindAll(p => !p.CanCombat && p.AfterCombatDelayTimer <= 0).ForEach(_combatPairPool.Return);
                _activeCombatPairs.RemoveAll(p => !p.CanCombat && p.AfterCombatDelayTimer <= 0);
            }
        }

        private void ProcessProjectiles()
        {
            var shouldRemove = false;
            for (var i = 0; i < _activeProjectiles.Count; i++)
            {
                var projectile = _activeProjectiles[i];
                // Position is in the attacker's coordinates along the line and grows by Speed
                // times FrameRate each update.
                projectile.Position += projectile.Speed * FrameRate;
                projectile.Pair.Attacker.ProcessProjectile(projectile);
                // On reaching the target fixed at shot time, damage goes to the pair's defender
                // wherever it now stands.
                if (projectile.Position >= projectile.TargetPosition)
                {
                    shouldRemove = true;
                    ResolveDamage(projectile.Pair, true);
                    projectile.Destroyed = true;
                    // The pair copy and the projectile return to their pools here, and the list
                    // entry is dropped after the loop through the Destroyed flag.
                    _combatPairPool.Return(projectile.Pair);
                    _projectilePool.Return(projectile);
                }
            }

            if (shouldRemove)
            {
                _activeProjectiles.RemoveAll(p => p.Destroyed);
            }
        }

        public void StartCombat(Unit attacker, Unit defender)
        {
            // An attacker already attacking, or a dead attacker or defender, opens no new combat.
            if (attacker.IsAttacking || !defender.Alive || !attacker.Alive)
            {
                return;
            }

            attacker.IsAttacking = true;
            // Fields are reset because a pooled pair keeps values from its previous use; IsMelee
            // is set later by StartAttack.
            var pair = _combatPairPool.Pick();
            pair.AttackTimer = 0;
            pair.AfterCombatDelayTimer = _afterCombatDelay;
            pair.AttackStarted = false;
            pair.Attacker = attacker;
            pair.DamageDealt = false;
            pair.Defender = defender;
            pair.AttackDelayTimer = _attackDelay;
            _activeCombatPairs.Add(pair);
            EventManager.InvokeCombatStarted(pair);
        }

        private void ProcessCombatPair(CombatPair pair)
        {
            // Nothing happens until the attack delay runs out; with _attackDelay 10 and a
            // FrameRate of 1 that is 10 updates.
            if (pair.AttackDelayTimer > 0)
            {
                pair.AttackDelayTimer -= FrameRate;
                return;
            }

            // The first attack starts here; later ones start from the reload branch below.
            if (!pair.AttackStarted)
            {
                pair.AttackStarted = true;
                StartAttack(pair);
            }

            pair.AttackTimer += FrameRate;
            if (!pair.DamageDealt)
            {
                // Damage waits until AnimationDelay has passed since the attack began.
                if (pair.AttackTimer < pair.AnimationDelay)
                {
                    return;
                }

                //Spawn projectile or start melee damage
                if (pair.IsMelee)
                {
                    ResolveDamage(pair, false);
                }
                else
                {
                    ShootProjectile(pair);
                }

                // Resetting the timer makes the reload wait count from the moment damage was
                // dealt.
                pair.AttackTimer = 0;
                pair.DamageDealt = true;
            }
            else if (pair.AttackTimer >= pair.ReloadTime + pair.AnimationDelay)
            {
                StartAttack(pair);
            }
        }

        private void StartAttack(CombatPair pair)
        {
            // Each position counts from its own side's start, so the gap is line length minus both
            // positions and extents. Example: length 100, defender at 55 extending 2, attacker at
            // 40 extending 2 gives 100 - 55 - 2 - 42 = 1, so melee.
            pair.IsMelee = pair.Attacker.MeleeOnly ||  _lineLength - pair.Defender.Position - pair.Defender.Extends - (pair.Attacker.Position + pair.Attacker.Extends) <= 1;
            pair.DamageDealt = false;
            pair.AttackTimer = 0;
            pair.Attacker.StartAttack(pair);
        }

        /// <summary>
        /// Copies attacker, defender and attack timer into a fresh pooled pair, so the projectile
        /// keeps its own pair while the original goes on reloading or is returned.
        /// </summary>
        private CombatPair PickPair(CombatPair source)
        {
            var combatPair = _combatPairPool.Pick();
            combatPair.Attacker = source.Attacker;
            combatPair.Defender = source.Defender;
            combatPair.AttackTimer = source.AttackTimer;
            combatPair.DamageDealt = false;
            return combatPair;
        }

        private void ShootProjectile(CombatPair pair)
        {
            var attacker = pair.Attacker;
            var defender = pair.Defender;
            var projectile = _projectilePool.Pick();
            projectile.Destroyed = false;
            projectile.Pair = PickPair(pair);
            projectile.Speed = attacker.ProjectileSpeed;
            projectile.Position = attacker.Position;
            projectile.Start = projectile.Position;
            // The defender's position is mirrored into the attacker's coordinates; with length 100
            // and the defender at 30 the projectile targets 70.
            projectile.TargetPosition = _lineLength - defender.Position;
            _activeProjectiles.Add(projectile);
            attacker.ShootProjectile(projectile);
        }

        private void KillUnit(Unit unit)
        {
            // HP is zeroed only if the unit is still alive, but the kill event fires in both
            // cases.
            if (unit.Alive)
            {
                unit.CurrentHp = 0;
            }

            EventManager.InvokeUnitKilled(unit);
        }

        private void ResolveDamage(CombatPair pair, bool ranged)
        {
            var attacker = pair.Attacker;
            var defender = pair.Defender;
            // The ranged flag picks the damage value, but a pair marked melee uses melee damage
            // regardless.
            var damageDealt = ranged ? attacker.RangedDamage.Damage.Value : attacker.MeleeDamage.Damage.Value;
            if (pair.IsMelee)
            {
                damageDealt = attacker.MeleeDamage.Damage.Value;
            }
            
            // Both modifiers can apply; 10 damage becomes 20 when strong and 5 when weak.
            if (pair.Attacker.Archetype.IsStrongAgainst(pair.Defender.Archetype))
            {
                damageDealt *= 2;
            }

            if (pair.Attacker.Archetype.IsWeakAgainst(pair.Defender.Archetype))
            {
                damageDealt /= 2;
            }

            // A defender that is already dead takes no damage and raises no events.
            if (defender.Alive)
            {
                defender.TakeDamage(damageDealt);
                attacker.DealDamage(pair.IsMelee);
                // KillUnit runs only on the hit that takes the defender from alive to dead, before
                // the damage events fire.
                if (!defender.Alive)
                {
                    KillUnit(defender);
                }

                EventManager.InvokeUnitDamagedOtherUnit(pair);
                EventManager.InvokeUnitTookDamage(defender);
            }
        }

        public bool IsBeingAttacked(Unit unit)
        {
            // Pairs in their after-combat countdown are still listed, so the unit counts as
            // attacked until they are removed.
            foreach (var pair in _activeCombatPairs)
            {
                if (pair.Defender == unit)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
