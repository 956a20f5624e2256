/*
 * A flying enemy drone that descends to a hover height, follows the hero horizontally, shoots at
 * it and falls when killed, while also acting as a light source. Its behaviour runs as the fly,
 * shoot and dead states, switched with ChangeState. Update refreshes the light before the base
 * Enemy update runs the current state. The type number picks the sprite sheet, the speed and how
 * close the drone gets before firing.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using System;

namespace MelneTia.Objects
{

    class FlyingDrone : Enemies.Enemy, Engine.Core.Objects.ILightSource
    {
        int droneType;
        float speed;
        float attackRange;
        float hoverCounter;
        Vector2 targetPosition;
        Vector2 initialPosition;
        bool appearing;
        int shootCooldown;
        PointLight light = new PointLight();

        public FlyingDrone(int type, Vector2 position) : base(null, new Animation(Loader.LoadTexture("Enemies/bossAlien/drones/air_drone" + type, Loader.ContentGroup.LEVEL)))
        {
            droneType = type;
            animation.AddAnimationC("fly", 52, 52, 8, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("shoot", 52, 52, 9, 6, Animation.LoopType.FixedLastFrame, 0, 52);
            animation.AddAnimationC("dead", 52, 52, 1, 24, Animation.LoopType.InfiniteLoop, 0, 104);
            AddState("fly", UpdateFly);
            AddState("shoot", UpdateShoot);
            AddState("dead", UpdateDead);
            ChangeState("fly", true);
            ApplyGravity = false;

            switch (type)
            {
                case 1:
                    speed = 1.5f;
                    // Types 1 and 2 stop and shoot from 20 to 80 units away horizontally, while
                    // type 3 keeps back at 180 to 220.
                    attackRange = RNG.NextFloat(20, 80);
                    break;
                case 2:
                    speed = 3f;
                    attackRange = RNG.NextFloat(20, 80);
                    break;
                case 3:
                    speed = 3f;
                    attackRange = RNG.NextFloat(180, 220);
                    break;
            }

            Position = position;
            
            initialPosition = position;
            // The hover line lies 80 to 140 past Y 864. initialPosition is then replaced by that
            // point, so the hover oscillation is centered on where the descent ends.
            targetPosition = new Vector2(initialPosition.X, 864 + RNG.NextFloat(80, 140));
            initialPosition = targetPosition;
            appearing = true;

            HP = 4;
            goldDropChance = 0;
            healthDropChance = 0.2f;
            energyDropChance = 0.3f;

            collidesWithSolid = false;
        }

        public override void Update(GameTime gameTime)
        {
            UpdateLight();
            base.Update(gameTime);
        }

        void UpdateFly()
        {
            if (shootCooldown > 0)
            {
                shootCooldown--;
            }

            // While appearing, the drone passes through solids and only starts colliding with them
            // once it is within 1 unit of its hover point.
            if (appearing)
            {
                Position = Position.StepTowards(targetPosition, speed);
                if (Vector2.Distance(Position, targetPosition) <= 1)
                {
                    appearing = false;
                    collidesWithSolid = true;
                }
                return;
            }

            //Movement
            hoverCounter += 0.05f;
            targetPosition.X = Scenes.Sandbox.Self.hero.Position.X;
            // hoverCounter grows by 0.05 per frame, so Y swings 4 units either side of the hover
            // line, one full cycle about every 126 frames.
            targetPosition.Y = initialPosition.Y + (float)Math.Sin(hoverCounter) * 4;
            // The drone only closes in while the hero is at least attackRange away horizontally,
            // and it fires when within that range; at exactly that distance both happen.
            if (MathHelper.Distance(Position.X, Scenes.Sandbox.Self.hero.Position.X) >= attackRange)
            {                
                Position = Position.StepTowards(targetPosition, speed);
            }

            //Shooting
            if (MathHelper.Distance(Position.X, Scenes.Sandbox.Self.hero.Position.X) <= attackRange && shootCooldown <= 0)
            {
                ChangeState("shoot", true);
                // The cooldown counts down in UpdateFly, giving 60 to 120 frames between shots.
                shootCooldown = RNG.NextInt(60, 120);
            }
        }

        void UpdateShoot()
        {
            if (animation.currentAnimation.isFinished)
            {
                ChangeState("fly", true);
                // The shot is aimed at the hero's position at the moment the shoot animation ends.
                // It moves 1.5 faster than the drone: 3 for type 1 and 4.5 for types 2 and 3.
                Vector2 vel = Scenes.Sandbox.Self.hero.Position - Position;
                vel.Normalize();
                vel *= (speed + 1.5f);
                Scenes.Sandbox.Self.AddObject(new DroneProjectile(vel)
                {
                    Position = Position + new Vector2(0, 24)
                });
            }
        }

        void UpdateDead()
        {
            ApplyGravity = true;
            crossbowLock = false;
            
            // A dead drone drops under gravity and is removed once it is on the ground.
            if (OnGround)
            {
                kill = true;
            }
        }
        
        public override void OnDestroy()
        {
            Scenes.Sandbox.Self.AddObject(new Enemies.DeathAnimation(Position, 1, false));

            base.OnDestroy();
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 40, 40).CenterOnTopLeft();
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            // While the drone is still invulnerable from an earlier hit, the damage is ignored and
            // false is returned. Otherwise the new invulnerability time is stored before HP falls.
            if (this.invulTime > 0)
            {
                return false;
            }
            this.invulTime = invulTime;

            HP -= damage;
            tintTimer = 10;

            if (HP <= 0)
            {
                ChangeState("dead", true);
            }
            return base.Hurt(damage, invulTime);
        }

        public Penumbra.Light GetLight()
        {
            // The light turns red once HP reaches zero.
            light.Color = HP <= 0 ? Color.Red : new Color(180, 255, 255);
            light.Intensity = 1;
            light.SetScale = 160f;
            light.Enabled = true;
            light.Position = collisionBounds.Center.ToVector2();
            light.ShadowType = Scenes.Sandbox.Self.shadowtype;
            return light;
        }

        public void UpdateLight()
        {
            // With lighting off, the light's color and position are not refreshed.
            if (!Scenes.Sandbox.Self.EnableLighting)
                return;


            light.Color = HP <= 0 ? Color.Red : new Color(180, 255, 255);
            light.Position = collisionBounds.Center.ToVector2();
        }
    }
}
