/*
 * A flying enemy with three states. In fly, it moves toward a random point inside its area; once
 * that point lies within its own bounds, a cooldown counts down while it is on screen and then it
 * switches to shoot. In shoot, it waits for the nine-frame animation to end, fires a
 * DroneProjectile at the hero and returns to fly. In dead, gravity is switched on and the drone is
 * flagged for removal on landing, spawning a death animation when destroyed. A point light tracks
 * its bounds and turns red once HP reaches zero.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Engine.Utils;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core;
using MelneTia.Objects.Projectiles;
using Penumbra;

namespace MelneTia.Objects
{
    class CustomFlyingDrone : Enemies.Enemy, ILightSource
    {
		PointLight light = new PointLight();

		int droneType;

		float speed;
        float attackRange;
        float hoverCounter;

        Vector2 targetPosition;
        Vector2 initialPosition;
        bool appearing;

        int shootCooldown;

		Rectangle area;

		public CustomFlyingDrone(int type, Vector2 position, Rectangle area) 
			: base(null, new Animation(Loader.LoadTexture("Enemies/bossAlien/drones/air_drone" + type)))
        {
            droneType = type;
            // The sheet holds 52×52 frames with one clip per row, at y = 0, 52 and 104.
            animation.AddAnimationC("fly", 52, 52, 8, 6, Animation.LoopType.InfiniteLoop, 0, 0);
            animation.AddAnimationC("shoot", 52, 52, 9, 6, Animation.LoopType.FixedLastFrame, 0, 52);
            animation.AddAnimationC("dead", 52, 52, 1, 24, Animation.LoopType.InfiniteLoop, 0, 104);
            AddState("fly", UpdateFly);
            AddState("shoot", UpdateShoot);
            AddState("dead", UpdateDead);
            ChangeState("fly");

            ApplyGravity = false;

            // Only types 1, 2 and 3 set speed; any other type leaves speed at 0, and such a drone
            // never moves.
            switch (type)
            {
                case 1:
                    speed = 1.5f;
                    attackRange = RNG.NextFloat(20, 80);
                    break;
                case 2:
                    speed = 3.0f;
                    attackRange = RNG.NextFloat(20, 80);
                    break;
                case 3:
                    
                    speed = 3.0f;
                    attackRange = RNG.NextFloat(180, 220);
                    break;
            }

            Position = position;
            initialPosition = position;
            targetPosition = new Vector2(initialPosition.X, 864 + RNG.NextFloat(80, 140));
            initialPosition = targetPosition;

            appearing = false;

            HP = 4;
            healthDropChance = 0.5f;
			energyDropChance = 0.4f;
            collidesWithSolid = true;
			this.area = area;
			// The target actually used is a random point inside area, which replaces the one
			// computed a few lines above.
			targetPosition = RNG.NextVector2(area);
        }

        public override void Update(GameTime gameTime)
        {
            UpdateLight();
            base.Update(gameTime);
        }

        private void UpdateFly()
        {
            if (appearing)
            {
                Position = Position.StepTowards(targetPosition, speed);

                if (Vector2.Distance(Position, targetPosition) <= 1)
                {
                    appearing = false;
                    collidesWithSolid = true;
                }
            }
            else
            {
                hoverCounter += 0.05f;

                // Arrival is tested against the 40×40 collision box rather than an exact point, so
                // the step size never has to land exactly on the target.
                if (!collisionBounds.Contains(targetPosition.ToPoint()))
                {
                    Position = Position.StepTowards(targetPosition, speed);
                }
                else
                {
                    if (shootCooldown > 0)
                    {
                        // The cooldown only runs while the drone is on screen. It starts at 0, so
                        // the first arrival fires straight away.
                        if (onScreen) shootCooldown -= 1;
                    }
                    else
                    {
                        ChangeState("shoot");
                        // A new cooldown and a new target are picked at the moment of firing, so
                        // after the shot the drone flies off to a fresh point.
                        shootCooldown = RNG.NextInt(30, 50);
						targetPosition = RNG.NextVector2(area);
                    }
                }
            }
        }

        private void UpdateShoot()
        {
            if (animation.currentAnimation.isFinished)
            {
                ChangeState("fly");

                Vector2 diff = Scenes.Sandbox.Self.hero.Position - this.Position;

                diff.Normalize();
                // The shot speed is the drone's speed plus 1.5, which gives 3 per frame for type 1
                // and 4.5 for types 2 and 3.
                diff *= (speed + 1.5f);

                Scenes.Sandbox.Self.AddObject(new DroneProjectile(diff)
                {
                    Position = Position + new Vector2(0, 24)
                });
            }
        }

        private void UpdateDead()
        {
			// The dead state leaves the drone falling under gravity until OnGround holds, and only
			// then sets kill.
			ApplyGravity = true;
            crossbowLock = false;
			if (OnGround)
			{
				kill = true;
			}
        }

		public override void OnDestroy()
		{
			Scenes.Sandbox.Self.AddObject(new Enemies.DeathAnimation(Position));
			base.OnDestroy();
		}

        public override void CalculateCollisionBounds()
        {
            // A 40×40 box derived from Position through CenterOnTopLeft. The arrival test and the
            // light position both rely on this box.
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 40, 40).CenterOnTopLeft();
        }

        /// <summary>
        /// Subtract HP by damage value.
        /// </summary>
        /// <returns>Returns whether the enemy will die from the damage.</returns>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            // Hits that arrive while invulTime is still running are ignored and return false.
            // Otherwise the new invulnerability window starts before the damage applies. Example:
            // 4 HP and two separate hits of 2 reach 0, which switches to dead.
            if (this.invulTime > 0)
            {
                return false;
            }

            this.invulTime = invulTime;
            HP -= damage;
            tintTimer = 10;

            if (HP <= 0)
            {
                ChangeState("dead");
            }

            return base.Hurt(damage, invulTime);
        }

        #region IlightSource

		/// <summary>
		/// Fully configures the light. UpdateLight later refreshes only its colour and position
		/// each frame, and does nothing while lighting is disabled.
		/// </summary>
		public Light GetLight()
		{
			light.Color = HP <= 0 ? Color.Red : new Color(180, 255, 255);
			light.Intensity = 1f;
			light.SetScale = 160;
			light.Enabled = true;
			light.Position = this.collisionBounds.Center.ToVector2();
			light.ShadowType = MelneTia.Scenes.Sandbox.Self.shadowtype;
			return light;

		}

		public void UpdateLight()
		{
			if (MelneTia.Scenes.Sandbox.Self.EnableLighting == false) return;

            light.Color = HP <= 0 ? Color.Red : new Color(180, 255, 255);
            light.Position = this.collisionBounds.Center.ToVector2();
		}

        #endregion
    }
}
