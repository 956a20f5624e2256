/*
 * A turret that alternates between an idle and a shooting animation and fires one AlienProjectile
 * each time the shooting animation ends. A frame counter grows while the turret idles, and
 * reaching interval starts the shot. In alwaysShooting mode the counter is held back while the
 * hero is outside a named marker's area; otherwise it resets while the turret is off screen. The
 * type string selects both the texture and the shot direction ("L", "R" or "D").
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    class AlienTurret2 : AnimatedObject
    {
        private int counter;
        private int interval;
        private String type; //left, right or down
        private bool alwaysShooting;
        private String markerName;

        private Rectangle areaOfEffect;

        private Hero _hero;

        private int delay;

        public AlienTurret2(String type, int interval, bool alwaysShooting, String markerName, int delay) : base(Loader.LoadTexture("Enemies/alienTurret2_" + type, Loader.ContentGroup.LEVEL))
        {
            animation.AddAnimationC("idle", 32, 32, 1, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            animation.AddAnimationC("shoot", 32, 32, 9, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, new Action(OnFinishShoot));
            animation.SetAnimation("idle", false);

            this.interval = interval;
            this.type = type;

            this.alwaysShooting = alwaysShooting;
            this.markerName = markerName;

            this.delay = delay;
            counter = 0;

            // The counter starts at interval - 1 - delay, so the first shot starts delay + 1
            // updates later. With interval 60 and delay 10 it starts at 49 and reaches 60 after 11
            // updates.
            counter = -delay + interval - 1;

            SoundManager.CreateSound("Turret alien", "Content/Sound/Level 8/Ato 2/Turret alien.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            collidesWithSolid = false;
            isSolid = true;
        }

        public override void Initialize()
        {
            // In this mode the scene must already hold a CustomMarker named markerName. Setting
            // counter to interval makes the turret fire on the first update if the hero is already
            // inside the area.
            if (alwaysShooting) 
            {
                areaOfEffect = Sandbox.Self.GetObjectByName<CustomMarker>(markerName).area;
                _hero = Sandbox.Self.hero;
                counter = interval;
            }
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (alwaysShooting) 
            {
                // While the hero is outside the area, the counter is held at its delayed start.
                // Entering the area therefore gives delay + 1 updates before the first shot.
                if(!areaOfEffect.Intersects(_hero.collisionBounds)) 
                {
                    counter = -delay + interval - 1;
                }
            }else if(!onScreen)
            {
                // A turret that is not always shooting restarts its count from zero each update it
                // is off screen. A full interval then passes once it comes back on screen.
                counter = 0;
            }

            // The counter is frozen while the shoot animation plays. OnFinishShoot restarts it.
            if(!animation.Is("shoot"))
            {
                counter++;
                if (counter >= interval)
                {
                    animation.SetAnimation("shoot", false);

                    // In alwaysShooting mode a shot can happen off screen, and then it makes no
                    // sound.
                    if(onScreen)
                    {
                        SoundManager.PlaySceneSoundFX("Turret alien", false).setVolume(0.5f);
                    }
                }
            }
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            // The bounds are a fixed 32x32 box at Position, the same size as one animation frame.
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 32, 32);
        }

        /// <summary>
        /// The shoot animation calls this when it finishes. It resets the counter, returns to idle,
        /// then spawns the projectile at an offset from the 32x32 sprite, moving 3.5 pixels per
        /// update in the turret's direction.
        /// </summary>
        private void OnFinishShoot()
        {
            counter = 0;
            animation.SetAnimation("idle", false);

            Vector2 pos = Vector2.Zero;
            Vector2 vel = Vector2.Zero;
            // A type other than "L", "R" or "D" leaves both the position and the velocity at zero.
            switch (type)
            {
                case "L":
                    pos = new Vector2(Position.intX() - 28f, Position.intY() +16f);
                    vel = new Vector2(-3.5f, 0f);
                    break;
                case "R":
                    pos = new Vector2(Position.intX() + 35f, Position.intY() + 16f);
                    vel = new Vector2(3.5f, 0f);
                    break;
                case "D":
                    pos = new Vector2(Position.intX() + 16f, Position.intY() + 28f);
                    vel = new Vector2(0, 3.5f);
                    break;
            }
            AlienProjectile proj = new AlienProjectile(vel) { Position = pos };
            // Both turret classes go on the projectile's ignore list, including the class of the
            // turret that fired it.
            proj.ignoredTypes.Add(typeof(AlienTurret));
            proj.ignoredTypes.Add(typeof(AlienTurret2));
            Sandbox.Self.AddObject(proj);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch, Position);
        }
    }
}
