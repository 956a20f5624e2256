/*
 * Floating crystal that passes sword hits on to the SalaArmadilhaBoss it was built with, while
 * ignoring ordinary damage. Each sword hit calls the boss's Damage, tints the crystal, starts a
 * short invulnerability window, drops an energy pickup and, if enabled, pushes the crystal away
 * from the hero. Update bobs the sprite, damps its velocity and bounces it off solid points.
 * GetLight configures a single Penumbra point light, and UpdateLight keeps that same instance on
 * the crystal.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FMOD;

using MelneTia.Engine.Core;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;

using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Platforms;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Enemies;

using Penumbra;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects
{
    class SalaArmadilhaHeadCrystal : Enemy, ISwordable, MelneTia.Engine.Core.Objects.ILightSource
    {
        float _floatingVariant = 0f;
        SalaArmadilhaBoss _boss;
        float _energy;

        public SalaArmadilhaHeadCrystal(Vector2 position, SalaArmadilhaBoss boss) : base(null, null)
        {
            texture = Loader.LoadTexture("Enemies/DLC_MINIBOSS/salaarmadilha/salaarmadilha_cristal", Loader.ContentGroup.LEVEL);
            CalculateSource();
            _boss = boss;

            Position = position;
            animation = new Animation(texture);
            int width = texture.Width / 7;
            int height = texture.Height / 2;

            // Idle and brilha each switch to the other when they finish, so a long single-frame
            // hold alternates with a 14-frame shine; the sheet is cut into 7 columns and 2 rows.
            animation.AddAnimationC("idle", width, height, 1, 230, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, () => { animation.SetAnimation("brilha"); });
            animation.AddAnimationC("brilha", width, height, (int)14, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, () => { animation.SetAnimation("idle"); });
            animation.SetAnimation("brilha");

            this.setOrigin(0.5f, 0.5f);

            isHookable = true;
            _energy = 1;

            NoDrop = true;

            CanBeKnockedBack = false;
            this.collidesWithSolid = true;
            this.ApplyGravity = false;
            this.lowPriority = false;
        }

        public override void Update(GameTime gameTime)
        {
            _floatingVariant += 0.1f;
            // Velocity keeps 80% of its value per update. Each axis then probes one pixel past the
            // edge it moves toward (left or top when the component is zero or negative) and
            // reverses that component if the point is solid.
            Velocity = Vector2.Lerp(Velocity, Vector2.Zero, 0.2f);

            Point collidePoint = Velocity.X > 0 ? new Point(collisionBounds.Right + 1, collisionBounds.Center.Y) : new Point(collisionBounds.Left - 1, collisionBounds.Center.Y);
            if (Sandbox.Self.PointCast(collidePoint))
                Velocity.X *= -1;

            collidePoint = Velocity.Y > 0 ? new Point(collisionBounds.Center.X, collisionBounds.Bottom + 1) : new Point(collisionBounds.Center.X, collisionBounds.Top - 1);
            if (Sandbox.Self.PointCast(collidePoint))
                Velocity.Y *= -1;

            // _energy is set to 1.3 by a sword hit and eases back to 1 over 30 updates.
            _energy = _energy.StepTowards(1, 0.01f);

            UpdateLight();

            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            // The 36×50 box is centered on Position, matching the 0.5, 0.5 origin.
            collisionBounds = new Rectangle((int)Position.intX() - 18, Position.intY() - 25, 36, 50);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // _floatingVariant grows 0.1 per update, so the 3.5-pixel bob repeats about every 63
            // updates.
            animation.offset.Y = (int)(Math.Sin(_floatingVariant) * 3.5);
            base.Draw(spriteBatch);

            if (HeroGame.DrawDebug)
                spriteBatch.DrawRectangle(collisionBounds, Color.Aquamarine);
        }

        /// <summary>
        /// Returning false makes ordinary damage have no effect; the crystal reacts only through
        /// HitBySword.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            return false;
        }

        public bool CanBeKnockedBack;
        public void HitBySword()
        {
            // The 16-update invulnerability window turns a lingering sword contact into a single
            // boss hit.
            if (invulTime > 0) return;
            _boss.Damage();
            tintTimer = 3;
            invulTime = 16;
            _energy = 1.3f;
            SoundManager.PlaySceneSoundFX("Dano 2");

            if (CanBeKnockedBack)
            {
                var dir = Position - Sandbox.Self.hero.Position;
                dir.Normalize();
                Velocity = dir * 6;
                Velocity.Y += -1;
            }

            DropEnergy();
        }

        public void DropEnergy()
        {
            var en = new EnergyDrop();
            en.Position = collisionBounds.Center.ToVector2();
            en.Velocity = RNG.NextVector2(-2.5f, 2.5f, -3.5f, -1.5f);
            Sandbox.Self.AddObject(en);
        }

        internal void Disapear()
        {
            // Each call removes 0.01 alpha, so a fully opaque crystal is killed after 100 calls.
            animation.alpha -= 0.01f;
            if (animation.alpha <= 0)
                kill = true;
        }

        Penumbra.PointLight light = new PointLight();
        public Light GetLight()
        {
            light.Color = new Color(128, 255, 255);
            light.Intensity = 2f;
            light.SetScale = 320f;
            light.Enabled = true;
            light.Position = new Vector2((float)this.Position.X, (float)this.Position.Y);
            light.ShadowType = Sandbox.Self.shadowtype;

            return light;
        }

        public void UpdateLight()
        {
            // The position is refreshed only while lighting is on; GetLight sets it again each
            // time it is called.
            if (!Sandbox.Self.EnableLighting)
                return;

            light.Position = new Vector2((float)this.Position.X, (float)this.Position.Y);
        }
    }

}
