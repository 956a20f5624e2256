/*
 * A semi-solid platform that bobs slowly, shakes once the hero stands on it, then falls. During
 * the fall its Y velocity grows by 0.2 per update, it carries dynamic objects resting on it, and
 * it is marked for removal 800 units below its start. When destroyed, unless noRegen is set, it
 * adds a fresh copy at the start with very low alpha, which fades back in. Texture, collision size
 * and world checks all read Sandbox.Self.nextWorld. GetShadowHull creates its Penumbra hull and
 * each Update resizes it, so that call must come first while lighting is enabled.
 */
namespace MelneTia.Objects.Platforms
{
    using System;
    using MelneTia.Engine.Core.Objects;
    using MelneTia.Engine.Music.ScriptedEvents;
    using MelneTia.Objects.Enemies;
    using MelneTia.Objects.Events;
    using MelneTia.Objects.GameObjects;
    using MelneTia.Objects.Particles;
    using MelneTia.Scenes;
    using Microsoft.Xna.Framework;
    using Penumbra;

    internal class FallingPlatform : DynamicObject, IShadowCaster
    {
        public bool falling;
        public bool noRegen;
        private int _floatCounter;
        /// <summary>
        /// Shake countdown in updates; the drop starts once it goes below zero.
        /// </summary>
        private int _fallingCounter = 45;
        private float _fallSpeed = 0.2f;
        private Vector2 _initialPosition;
        private bool _noShadow;
        private Hull hull;

        public FallingPlatform(Vector2 position, bool isSand = false, bool ignoreFloat = false, bool noShadow = false)
            : base(Loader.LoadTexture(GetPath(), Loader.ContentGroup.LEVEL))
        {
            if (ignoreFloat)
            {
                // -1 marks bobbing as off, and Update skips the float branch for that value.
                this._floatCounter = -1;
            }

            this.isSolid = false;
            this.isSemiSolid = true;
            this.Origin = Vector2.Zero;
            this.ApplyGravity = false;
            this.collidesWithSolid = false;
            this._initialPosition = position;
            this.Position = position;
            this._noShadow = noShadow;

            this.ignoreCollisionWith.Add(typeof(InvisibleWall));
            this.ignoreCollisionWith.Add(typeof(Door));
            this.ignoreCollisionWith.Add(typeof(ObjectTrigger));
            this.ignoreCollisionWith.Add(typeof(GridBarrier));
            this.ignoreCollisionWith.Add(typeof(MusicNote));

            SoundManager.CreateSound("plat_fall", "Content/Sound/All/plat_fall.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        /// <summary>
        /// Restores the platform to its initial hovering state at pos, invisible and
        /// non-respawning. Alpha 0 fades in over 20 updates, and noRegen stops OnDestroy from
        /// adding a copy.
        /// </summary>
        public void StartDragonBoss(Vector2 pos)
        {
            this._initialPosition = pos;
            this.Position = this._initialPosition;

            this.isSolid = false;
            this.isSemiSolid = true;
            this.ApplyGravity = false;
            this.collidesWithSolid = false;
            this.alpha = 0f;
            this.kill = false;
            this.ethereal = true;
            this.noRegen = true;

            this.Velocity = Vector2.Zero;

            this.falling = false;
            this._fallingCounter = 45;
            this._fallSpeed = 0.2f;
            this._floatCounter = 0;
        }

        private static string GetPath()
        {
            if (Sandbox.Self.nextWorld == 1)
            {
                return "Objects/plat" + Sandbox.Self.currentStage;
            }
            else if (Sandbox.Self.nextWorld == 7)
            {
                return "Objects/plat_castle";
            }
            else if (Sandbox.Self.nextWorld == 9)
            {
                return "Levels/9/plat_mansion";
            }
            else if (Sandbox.Self.nextWorld == 11)
            {
                return "Levels/11/sand_plataform";
            }
            else
            {
                return "Objects/plat_cave";
            }
        }

        public override void Update(GameTime gameTime)
        {
            this.CalculateCollisionBounds();

            if (this.alpha < 1)
            {
                this.alpha += 0.05f;
                // Standable only from alpha 0.5. A respawn at alpha -10 needs 210 updates of 0.05
                // to get there and 220 to become fully opaque.
                this.isSemiSolid = !(this.alpha < 0.5f);
            }

            // Shaking phase: 45 updates bring the counter to 0, which plays the fall sound. The
            // 46th update drops it to -1, so the fall begins that same update.
            if (this.falling && this._fallingCounter >= 0)
            {
                this._fallingCounter--;
                this.drawOffset.X = RNG.NextInt(-1, 2);
                this.drawOffset.Y = RNG.NextInt(-1, 2);
                if (this._fallingCounter == 0)
                {
                    SoundManager.PlaySceneSoundFX("plat_fall", false).setVolume(0.28f);
                }
            }

            if (this._fallingCounter < 0)
            {
                this.collidesWithSolid = false;
                this.isSemiSolid = true;
                this.isSolid = false;
                // Y velocity grows steadily, reaching 2 after 10 updates.
                this.Velocity.Y += this._fallSpeed;
            }
            else if (this._floatCounter != -1)
            {
                this._floatCounter++;
                // Sixty updates up, then sixty down, at 0.1 each: a 6-unit bob every 120 updates
                // with no net drift.
                if (this._floatCounter % 120 < 60)
                {
                    this.Position.Y -= 0.1f;
                }
                else
                {
                    this.Position.Y += 0.1f;
                }
            }

            if (this.Position.Y > this._initialPosition.Y + 800)
            {
                this.kill = true;
            }

            this.MoveObjectsOnTop();

            this.UpdateShadowCaster();

            base.Update(gameTime);
        }

        private void MoveObjectsOnTop()
        {
            // Riders are carried only while falling, including the shaking phase. A rider counts
            // if its downward cast hits this platform and its X speed is under 0.1.
            if (this.falling)
            {
                for (int n = 0; n < Sandbox.Self.objList.Count; n++)
                {
                    Object2D obj2D = Sandbox.Self.objList[n];
                    if (obj2D is DynamicObject)
                    {
                        if ((obj2D as DynamicObject).PointCast(Facing.DOWN, this) && Math.Abs((obj2D as DynamicObject).Velocity.X) < 0.1)
                        {
                            obj2D.Position += this.Position - this.previousPosition;
                        }
                    }
                }
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Ignores contact while still fading in, matching the alpha 0.5 point where it turns
            // semi-solid.
            if (this.alpha < 0.5f)
            {
                return;
            }

            // Only the hero standing on top, detected by a downward point cast, starts the fall;
            // other objects do not.
            if (otherObject is Hero && (otherObject as Hero).PointCast(Facing.DOWN, this) && !this.falling)
            {
                this.falling = true;
            }

            // World 1, stage 1 only: a Snake touching a falling platform fires the scripted event.
            if (this.falling && Sandbox.Self.currentWorld == 1 && Sandbox.Self.currentStage == 1 && otherObject is Snake)
            {
                PlataformaNaSerpenteEvent.PlataformaNaSerpente();
            }
        }

        public override void OnDestroy()
        {
            if (!this.noRegen)
            {
                Sandbox.Self.AddObject(new FallingPlatform(this._initialPosition, this._floatCounter == -1, false, false) { Position = this._initialPosition, alpha = -10 });
            }

            base.OnDestroy();
        }

        public override void CalculateCollisionBounds()
        {
            // Empty bounds below alpha 0.3 let objects pass through a platform that has barely
            // faded in.
            if (this.alpha < 0.3f)
            {
                this.collisionBounds = Rectangle.Empty;
            }
            else
            {
                // Fixed sizes per world: 48 by 16 in world 11, 32 by 16 in other worlds above 1.
                // World 1 and below use the base calculation.
                if (Sandbox.Self.nextWorld == 11)
                {
                    this.collisionBounds = new Rectangle(ExtensionMethods.intX(this.Position), ExtensionMethods.intY(this.Position), 48, 16);
                }
                else if (Sandbox.Self.nextWorld > 1)
                {
                    this.collisionBounds = new Rectangle(ExtensionMethods.intX(this.Position), ExtensionMethods.intY(this.Position), 32, 16);
                }
                else
                {
                    base.CalculateCollisionBounds();
                }
            }
        }

        public Hull GetShadowHull()
        {
            this.hull = Hull.CreateRectangle(new Vector2(this.collisionBounds.Width, this.collisionBounds.Height));

            this.hull.Position = this.collisionBounds.Center.ToVector2();
            this.hull.Scale = new Vector2(this.collisionBounds.Width, this.collisionBounds.Height);
            return this.hull;
        }

        public void UpdateShadowCaster()
        {
            if (!Sandbox.Self.EnableLighting)
            {
                return;
            }

            this.hull.Position = this.collisionBounds.Center.ToVector2();
            this.hull.Scale = new Vector2(this.collisionBounds.Width, this.collisionBounds.Height);
        }
    }
}
