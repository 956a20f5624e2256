/*
 * A stationary turret that plays its shoot animation whenever its update counter reaches interval,
 * and fires an AlienProjectile in the direction named by type when that animation ends. In
 * alwaysShooting mode the countdown only advances while the hero is inside a named marker's area.
 * Otherwise it only advances while the turret is on screen. The counter is frozen during the shoot
 * animation and reset to 0 by OnFinishShoot, so shots are spaced by interval updates plus the
 * animation's length.
 */
using MelneTia.Engine;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class AlienTurret : AnimatedObject
    {
        int counter;
        int interval;
        string type;
        bool alwaysShooting;
        string markerName;
        Rectangle areaOfEffect;
        Hero _hero;
        int delay;

        public AlienTurret(string type, int interval, bool alwaysShooting, string markerName, int delay) : base(Loader.LoadTexture("Enemies/alienTurret_"+type,Loader.ContentGroup.LEVEL))
        {
            animation.AddAnimationC("idle", 32, 32, 1, 6, Core.Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("shoot", 32, 32, 9, 6, Core.Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, delegate() { OnFinishShoot(); });
            animation.SetAnimation("idle");
            this.interval = interval;
            this.type = type;
            this.alwaysShooting = alwaysShooting;
            this.markerName = markerName;
            this.delay = delay;
            counter = 0;
            // Starting at interval - delay - 1 makes the first shot come after delay + 1 updates.
            // With interval 60 and delay 30, the counter starts at 29 and reaches 60 on the 31st
            // update.
            counter = -delay + interval - 1;
            SoundManager.CreateSound("Turret alien", @"Content/Sound/Level 8/Ato 2/Turret alien.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            collidesWithSolid = false;
            isSolid = true;
        }

        public override void Initialize()
        {
            if (alwaysShooting)
            {
                areaOfEffect = Sandbox.Self.GetObjectByName<CustomMarker>(markerName).area;
                _hero = Sandbox.Self.hero;
                // Set to interval so that, if the hero is already in the area, the first update
                // pushes the counter past interval and fires at once.
                counter = interval;
            }
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            
            if (alwaysShooting)
            {
                if (!(areaOfEffect.Intersects(_hero.collisionBounds)))
                {
                    // While the hero is outside, the counter is held at its start value and each
                    // update leaves it at interval - delay. Once the hero enters, delay more
                    // updates bring it to interval.
                    counter = -delay + interval - 1;
                }
            }
            else
            {
                if (!onScreen)
                {
                    // Off screen the count restarts, so the turret fires interval updates after
                    // coming into view.
                    counter = 0;
                }
            }
            if (!animation.Is("shoot"))
            {
                counter++;
                if (counter >= interval)
                {
                    animation.SetAnimation("shoot");
                    if (onScreen)
                    {
                        SoundManager.PlaySceneSoundFX("Turret alien", false).setVolume(0.5f);
                    }
                }
            }
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(ExtensionMethods.intX(Position), ExtensionMethods.intY(Position), 32, 32);
        }

        private void OnFinishShoot()
        {
            counter = 0;
            animation.SetAnimation("idle");
            Vector2 pos = Vector2.Zero;
            Vector2 velocity = Vector2.Zero;
            switch (type)
            {
                case "L":
                    // Spawn points sit 28 pixels beyond the turret's position on the firing side
                    // and are offset 16 on the other axis, the middle of the 32-pixel body. Every
                    // direction moves at speed 3.5.
                    pos = new Vector2(ExtensionMethods.intX(this.Position) - 28, ExtensionMethods.intY(this.Position) + 16);
                    velocity = new Vector2(-3.5f, 0);
                    break;
                case "R":
                    pos = new Vector2(ExtensionMethods.intX(this.Position) + 28, ExtensionMethods.intY(this.Position) + 16);
                    velocity = new Vector2(3.5f, 0);
                    break;
                case "D":
                    pos = new Vector2(ExtensionMethods.intX(this.Position) + 16, ExtensionMethods.intY(this.Position) + 28);
                    velocity = new Vector2(0, 3.5f);
                    break;
            }
            AlienProjectile p = new AlienProjectile(velocity);
            p.Position = pos;
            p.ignoredTypes.Add(typeof(AlienTurret));
            Sandbox.Self.AddObject(p);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch, Position);
        }
    }
}
