/*
 * Flying drone boss run as a state machine whose state names double as animation names. It first
 * flies to its spawn target, then hovers around a base point, fires volleys at the hero each time
 * its idle animation finishes, and swaps between two base points on a random timer. Animation
 * finish callbacks drive the transitions: idle to ataque, ataque back to idle after five volleys,
 * morte to caindo, and explodindo to removal. The per-frame state methods handle movement, firing
 * and landing. Update checks hurt boxes against the hero's sword, fireballs and boomerangs before
 * the base update, and destruction scatters health and energy drops.
 */
using Microsoft.Xna.Framework;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using MelneTia.Objects.Projectiles;
using System.Collections.Generic;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using System;
using MelneTia.Objects.Particles;
using OldSpriterImplementation.Monogame;
using Particle = MelneTia.Engine.Core.Particles.Particle;
using MelneTia.Engine;
using MelneTia.Engine.Core;

namespace MelneTia.Objects.Bosses
{
    class GunDroneBoss : Enemy
    {
        private ShadedAnimator animation;
        /// <summary>
        /// Index of the next volley pattern, 0 through 4; reaching 5 resets it and starts a rest.
        /// </summary>
        private int shotType;
        /// <summary>
        /// Set once the current attack pass has fired, so each pass fires one volley; cleared when
        /// the attack animation finishes.
        /// </summary>
        private bool hasShot;
        /// <summary>
        /// False while flying to the first target at the faster speed; until it turns true,
        /// migration and attacking are blocked.
        /// </summary>
        private bool introFinished;
        /// <summary>
        /// Set after the fifth volley so that the next attack-animation finish returns the boss to
        /// idle.
        /// </summary>
        private bool rest;
        /// <summary>
        /// Current hover point, re-rolled within 30 on X and 20 on Y of basePosition on every
        /// arrival.
        /// </summary>
        private Vector2 targetPosition;
        private Vector2 basePosition;
        /// <summary>
        /// Idle-state frames left before the boss switches sides; it counts down only in idle,
        /// after the intro.
        /// </summary>
        private int migrateCounter;
        private readonly EffectParameter _tintEffectColor;
        private List<Effect> effectList = new List<Effect>();
        /// <summary>
        /// Reused buffer for the hurt rectangles read from the animation each frame.
        /// </summary>
        private Rectangle[] _hurtBoundsRects = new Rectangle[2];

        public GunDroneBoss(Vector2 targetPos) : base(null, null)
        {
            HP = 140;
            animation = new ShadedAnimator("Content/Enemies/bossAlien/drones/shooting drone/drone.scml", "Enemies/bossAlien/drones/shooting drone", 0);
            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];

            // ChangeState also plays the animation with the same name, so the skeleton file needs
            // an animation for each state; the empty lambdas are states driven only by animation
            // finish callbacks.
            AddState("idle", UpdateIdle);
            AddState("ataque", UpdateAttack);
            AddState("dano", () => { });
            AddState("morte", () => { });
            AddState("caindo", UpdateFalling);
            AddState("explodindo", () => { });

            animation.AddFinishCallback("idle", OnFinishIdle);
            animation.AddFinishCallback("ataque", OnFinishAttack);
            animation.AddFinishCallback("dano", OnFinishDamage);
            animation.AddFinishCallback("morte", OnFinishDeath);
            animation.AddFinishCallback("explodindo", OnFinishExplode);

            // The given point is both the first destination and the hover base; the intro ends on
            // first arriving within 2 units of it.
            targetPosition = targetPos;
            basePosition = targetPos;

            ApplyGravity = false;
            ChangeState("idle");
            // First side switch after 720 idle frames past the intro.
            migrateCounter = 720;
        }

        private void UpdateIdle()
        {
            if (introFinished)
            {
                migrateCounter--;
                if (migrateCounter == 0)
                {
                    // When the counter hits zero it is re-rolled to 600-800 and the base flips
                    // across X 480: a boss at X 300 moves its base to (680, 984), one at X 700 to
                    // (280, 984), and at exactly 480 neither branch runs, so the base stays.
                    migrateCounter = RNG.NextInt(600, 800);
                    if (Position.X < 480)
                        targetPosition = basePosition = new Vector2(680, 984);
                    else if (Position.X > 480)
                        targetPosition = basePosition = new Vector2(280, 984);
                }                
            }
            // Step size is 1.25 during the intro and 0.33 afterwards.
            Position = Position.StepTowards(targetPosition, introFinished ? 0.33f : 1.25f);
            // Arriving within 2 units ends the intro for good and picks a new jittered hover point
            // around basePosition, which keeps the boss drifting.
            if (Vector2.Distance(Position, targetPosition) <= 2)
            {
                introFinished = true;
                targetPosition = RNG.NextVector2(-30, 30, -20, 20) + basePosition;
            }

            // HP is checked only in this state, so a boss brought to 0 HP while attacking enters
            // morte once a rest returns it to idle.
            if (HP <= 0)
                ChangeState("morte");
        }

        private void OnFinishIdle()
        {
            // During the intro, idle animation finishes are ignored, so the boss cannot attack
            // before arriving.
            if (!introFinished)
                return;
            // hasShot is cleared so the first attack pass can fire.
            ChangeState("ataque");
            hasShot = false;
        }

        private void OnFinishDamage()
        {
            ChangeState("idle");
        }

        private void UpdateAttack()
        {
            // The boss keeps drifting between hover points at the slow speed while attacking.
            Position = Position.StepTowards(targetPosition, 0.33f);
            if (Vector2.Distance(Position, targetPosition) <= 2)
            {
                introFinished = true;
                targetPosition = RNG.NextVector2(-30, 30, -20, 20) + basePosition;
            }

            // Fires once per pass after 1050 animation time units. It aims from a muzzle 16 units
            // below Position toward the hero's Position, at speed 2.75.
            if (animation.Time > 1050.0 && !hasShot)
            {
                Vector2 shootDir = Sandbox.Self.hero.Position - (Position + new Vector2(0, 16));
                shootDir.Normalize();
                shootDir *= 2.75f;
                Vector2 actualPos = Position;
                actualPos.Y += 16;

                // Volley by shotType: 0 fires one shot; 1 fires two shots rotated +20 and -20 off
                // the aim line; 2 to 4 fire three shots at +22, -22 and straight. A full cycle
                // therefore fires 1, 2, 3, 3 and 3 projectiles.
                switch (shotType)
                {
                    case 0:
                        var proj1 = new DroneProjectile(shootDir) { Position = actualPos };
                        Sandbox.Self.AddObject(proj1);
                        break;
                    case 1:
                        var dir = ExtensionMethods.Rotate(shootDir, 20);

                        var proj2 = new DroneProjectile(dir) { Position = actualPos };
                        Sandbox.Self.AddObject(proj2);

                        dir = ExtensionMethods.Rotate(shootDir, -20);

                        var proj3 = new DroneProjectile(dir) { Position = actualPos };
                        Sandbox.Self.AddObject(proj3);

                        break;

                    case 2:
                    default:
                        dir = ExtensionMethods.Rotate(shootDir, 22);

                        var proj4 = new DroneProjectile(dir) { Position = actualPos };
                        Sandbox.Self.AddObject(proj4);

                        dir = ExtensionMethods.Rotate(shootDir, -22);

                        var proj5 = new DroneProjectile(dir) { Position = actualPos };
                        Sandbox.Self.AddObject(proj5);

                        var proj6 = new DroneProjectile(shootDir) { Position = actualPos };
                        Sandbox.Self.AddObject(proj6);
                        break;
                }

                // After shotType 4 fires, the counter wraps to 0 and rest sends the next animation
                // finish back to idle.
                shotType++;
                if (shotType >= 5)
                {
                    shotType = 0;
                    rest = true;
                }
                hasShot = true;
            }
        }

        private void OnFinishAttack()
        {
            // Without rest the state stays ataque, and clearing hasShot lets the next pass of the
            // animation fire the next volley.
            hasShot = false;
            if (rest)
            {
                ChangeState("idle");
                rest = false;
            }
        }

        private void OnFinishDeath()
        {
            ChangeState("caindo");
        }

        private void UpdateFalling()
        {
            // Gravity turns on only once the fall starts. The animation time is pinned at 1200 so
            // the falling pose holds until landing.
            ApplyGravity = true;
            if (animation.Time > 1200)
                animation.Time = 1200;
            if (OnGround)
            {
                // Landing stops all motion and starts the explosion, whose finish callback removes
                // the boss.
                ChangeState("explodindo");
                ApplyGravity = false;
                Velocity = Vector2.Zero;
            }
        }

        private void OnFinishExplode()
        {
            // kill flags the boss for removal, and alpha 0 hides the sprite at once.
            kill = true;
            animation.Alpha = 0;
        }

        public override void OnDestroy()
        {
            NoDrop = false;

            // Six drops, three energy and three health, each placed at a random point inside the
            // collision bounds. Each is launched with X velocity in -1.5..1.5 and an upward Y
            // velocity of -2.5..-1.5.
            Sandbox.Self.AddObject(new EnergyDrop() { Position = RNG.NextVector2(collisionBounds), Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f) });
            Sandbox.Self.AddObject(new EnergyDrop() { Position = RNG.NextVector2(collisionBounds), Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f) });
            Sandbox.Self.AddObject(new EnergyDrop() { Position = RNG.NextVector2(collisionBounds), Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f) });
            Sandbox.Self.AddObject(new HealthDrop() { Position = RNG.NextVector2(collisionBounds), Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f) });
            Sandbox.Self.AddObject(new HealthDrop() { Position = RNG.NextVector2(collisionBounds), Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f) });
            Sandbox.Self.AddObject(new HealthDrop() { Position = RNG.NextVector2(collisionBounds), Velocity = RNG.NextVector2(-1.5f, 1.5f, -2.5f, -1.5f) });

            base.OnDestroy();
        }
        public override void Update(GameTime gameTime)
        {
            // Hurt detection runs before the base update on every frame.
            VerifyHurt();

            base.Update(gameTime);
        }

        public override void ChangeState(string state, bool changeAnimation = true)
        {
            // Switches the state and by default plays the animation of the same name; passing
            // false changes behavior but keeps the current animation.
            currentState = states[state];
            if (changeAnimation)
                animation.Play(state);
            stateChanged = true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.CharLocation = Position;
            // X is replaced by its intX() value so the sprite is drawn at a whole-pixel X; Y keeps
            // its fraction.
            animation.CharLocation.X = animation.CharLocation.intX();

            // The effect list is rebuilt each frame. While tintTimer is above zero (it is set to 3
            // on each hit), the tint shader is applied with white, giving a hit flash.
            effectList.Clear();
            if (this.tintTimer > 0)
            {
                _tintEffectColor.SetValue(Color.White.ToVector4());
                effectList.Add(ShaderManager.tintEffect);
            }

            animation.Draw(effectList, (float)HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds, spriteBatch);
        }

        public override void CalculateCollisionBounds()
        {
            animation.CharLocation = Position;
            // Bounds come from the animation's collision_bounds rectangle when there is one.
            // Otherwise they are a 16 by 16 box at Position passed through CenterOnTopLeft.
            Rectangle? r = animation.GetRectangle("collision_bounds");
            if (r.HasValue)
            {
                Rectangle r2 = r.Value;
                this.collisionBounds = r2;
            }
            else
                this.collisionBounds = new Rectangle(Position.intX(), Position.intY(), 16, 16).CenterOnTopLeft();
        }

        private void VerifyHurt()
        {
            // No damage is taken while invulnerable or once HP is at or below zero.
            if (invulTime > 0)
                return;
            if (HP <= 0)
                return;
            // GetRectangles fills the reused buffer and returns how many hurt boxes to check.
            int hurtBoxCount = animation.GetRectangles("hurt", _hurtBoundsRects);
            for (int k = 0; k < hurtBoxCount; k++)
            {
                var hBox = _hurtBoundsRects[k];
                // Damage scale is the hero's damageDealtFactor times 2.5. At factor 1 a sword hit
                // deals 80, a fireball 25 and a boomerang 12 (12.5 truncated). With DamageBuff's
                // factor 2, a sword hit deals 160, more than the starting 140 HP.
                var damageFactor = Sandbox.Self.hero.damageDealtFactor * 2.5f;
                foreach (var rect in Sandbox.Self.hero.swordBounds)
                {
                    if (rect.Intersects(hBox))
                    {
                        // The first hit found applies damage, 10 frames of invulnerability and 3
                        // of tint, then returns, so at most one hit lands per frame.
                        HP -= (int)(32 * damageFactor);
                        invulTime = 10;
                        this.tintTimer = 3;
                        return;
                    }
                }

                var fireballs = Sandbox.Self.GetObjects<HeroFireball>();
                foreach (var fireb in fireballs)
                {
                    if (fireb.collisionBounds.Intersects(hBox))
                    {
                        // A fireball that hits detonates as well as dealing damage.
                        fireb.Detonate();

                        HP -= (int)(10 * damageFactor);
                        invulTime = 10;
                        this.tintTimer = 3;
                        return;
                    }
                }

                List<BoomerangProjectile> boomerangs = Sandbox.Self.GetObjects<BoomerangProjectile>();
                foreach (var boomer in boomerangs)
                {
                    // Each boomerang damages the boss at most once, tracked through its TargetsHit
                    // list.
                    if (boomer.TargetsHit.Contains(this))
                        continue;
                    if (boomer.collisionBounds.Intersects(hBox))
                    {
                        boomer.TargetsHit.Add(this);
                        HP -= (int)(5 * damageFactor);
                        invulTime = 10;
                        this.tintTimer = 3;
                        return;
                    }
                }
            }
        }
    }
}
