/*
 * A floating crystal that the hero activates with sword hits; Hurt rejects all damage. HitBySword
 * counts a pseudo HP down from 6. Each hit raises the light gain, shows a shockwave, pushes the
 * sprite away from the hero and plays "brilha", whose frames Update copies to the pedestal. The
 * last hit shows a larger shockwave and switches to "activated". It also sets pedestal frame 4,
 * activates the beacon found by name in Initialize, and sets the gain to 1. The gain scales both
 * the green point light's colour and its intensity.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using MelneTia;
using Microsoft.Xna.Framework;
using Penumbra;

namespace MelneTia.Objects.GameObjects
{
    class PedestalCrystal : Objects.Enemies.Enemy, ISwordable, Engine.Core.Objects.ILightSource
    {
        private float _floatingVariant = 0;
        private CrystalPedestal _pedestal;
        private Vector2 _originalPos;

        private int _pseudoHP;
        private float _gain = 0;
        private float _gainFactor;
        private string _beaconName;
        private CrystalBeacon _beacon;
        private Color lightColor = new Color(50, 255, 50);
        /// <summary>
        /// One light instance is reused; GetLight and UpdateLight change its properties in place.
        /// </summary>
        private PointLight light = new PointLight();

        public bool CanBeKnockedBack;

        public PedestalCrystal(Vector2 position, CrystalPedestal pedestal, string beaconName) : base(null, null)
        {
            texture = Loader.LoadTexture("Objects/crystal-big-Sheet");
            CalculateSource();
            _beaconName = beaconName;
            this.Position = _originalPos = position;

            animation = new Core.Animation(texture);
            // Frame size comes from splitting the sheet into 7 columns and 2 rows.
            int tWidth = texture.Width / 7;
            int tHeight = texture.Height / 2;
            animation.AddAnimationC("idle", tWidth, tHeight, 7, 8);
            // When the glow ends, the callback sets the crystal back to idle and the pedestal back
            // to frame 0.
            animation.AddAnimationC("brilha", tWidth, tHeight, 5, 4, Core.Animation.LoopType.FixedLastFrame, 0, tHeight, 0, 0, () =>
            {
                animation.SetAnimation("idle", false);
                _pedestal.SetAnimationFrame(0);
            });
            animation.AddAnimationC("activated", tWidth, tHeight, 5, 4, Core.Animation.LoopType.FixedLastFrame, 0, tHeight);
            animation.SetAnimation("idle", false);

            setOrigin(.5f, .5f);

            _pedestal = pedestal;

            CanBeKnockedBack = true;

            collidesWithSolid = false;

            ApplyGravity = false;
            lowPriority = false;

            this._pseudoHP = 6;

            // 1 / 6 / 1.8 ≈ 0.093 per hit, so five non-final hits bring the gain to about 0.46
            // before the final hit sets it to 1.
            this._gainFactor = 1f / this._pseudoHP / 1.8f;
        }

        public override void Initialize()
        {
            // _beacon stays null until this runs; the final sword hit calls Activate on it.
            this._beacon = Scenes.Sandbox.Self.GetObjectByName<CrystalBeacon>(this._beaconName);
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            this._floatingVariant += 0.1f;
            // The knockback offset shrinks by 10% per update, e.g. 22 → 19.8 → 17.82, easing back
            // toward zero.
            this.drawOffset = Vector2.Lerp(drawOffset, new Vector2(0), 0.1f);
            animation.Update();


            // Only while not yet activated; after the final hit the pedestal stays at frame 4.
            if (this._pseudoHP > 0 && this.animation.currentAnimation.name == "brilha")
            {
                this._pedestal.SetAnimationFrame(this.animation.currentFrame);
            }

            this.UpdateLight();

            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            // A 36x50 box centred on Position, spanning X-18..X+18 and Y-25..Y+25.
            collisionBounds = new Rectangle(Position.intX() - 18, Position.intY() - 25, 36, 50);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.offset = drawOffset;
            // Bob of ±3.5 pixels, truncated to whole pixels, advancing 0.1 per update.
            animation.offset.Y += (int)(Math.Sin(_floatingVariant) * 3.5);

            base.Draw(spriteBatch);

            if (HeroGame.DrawDebug)
            {
                collisionBounds.DrawRectangle(spriteBatch, Color.Aquamarine);
            }
        }

        /// <summary>
        /// Always refuses damage, so only HitBySword can progress the crystal.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            return false;
        }

        public void HitBySword()
        {
            // Ignores hits during the 16-tick invulnerability set below and once activation has
            // happened.
            if (this.invulTime > 0 || this._pseudoHP <= 0)
            {
                return;
            }

            this.tintTimer = 3;
            this.invulTime = 16;

            this._pseudoHP--;

            this._gain += this._gainFactor;

            if (this._pseudoHP > 0)
            {
                // The shockwave is placed at the sprite's on-screen position, including its
                // current knockback offset.
                var shockwave = new Engine.Core.ShockwaveEffect(400, 0.3f, Scenes.Sandbox.Self.camera.ObjectPositionOnScreen(this.Position + this.drawOffset), false);
                Engine.Core.ShaderManager.preScalingShaders.Add(shockwave);

                this.animation.SetAnimation("brilha", false);
            }
            else
            {
                var shockwave = new Engine.Core.ShockwaveEffect(1300, 2f, Scenes.Sandbox.Self.camera.ObjectPositionOnScreen(this.Position + this.drawOffset), false);
                // The final shockwave uses a larger size and strength, with its parameters scaled
                // a further 20%.
                shockwave._shockParams *= 1.2f;
                Engine.Core.ShaderManager.preScalingShaders.Add(shockwave);

                this.animation.SetAnimation("activated", false);
                this._pedestal.SetAnimationFrame(4);
                this._beacon.Activate();
                this._gain = 1f;
            }

            // Pushes the sprite 22 pixels away from the hero plus one pixel up; a hero directly to
            // the left gives an offset of (22, -1).
            Vector2 direction = this.Position - Scenes.Sandbox.Self.hero.Position;
            direction.Normalize();
            this.drawOffset = direction * 22f;
            this.drawOffset.Y += -1;
        }

        internal void Disapear()
        {
            // Each call lowers alpha by 0.01, so from full alpha it takes 100 calls to set kill.
            animation.alpha -= 0.01f;

            if (animation.alpha <= 0)
            {
                kill = true;
            }
        }

        /// <summary>
        /// Sets every light property, including scale, enabled state and shadow type; UpdateLight
        /// refreshes only colour, intensity and position.
        /// </summary>
        public Light GetLight()
        {
            this.light.Color = this.lightColor * this._gain;
            this.light.Intensity = 2.5f * this._gain;
            this.light.SetScale = 320;
            this.light.Enabled = true;
            this.light.Position = new Vector2(Position.X, Position.Y);
            this.light.ShadowType = Scenes.Sandbox.Self.shadowtype;

            return this.light;
        }

        public void UpdateLight()
        {
            // Skipped while scene lighting is off, so the light keeps its last values until
            // lighting returns.
            if (!Scenes.Sandbox.Self.EnableLighting) return;

            this.light.Color = this.lightColor * this._gain;
            this.light.Intensity = 2.5f * this._gain;
            this.light.Position = new Vector2(Position.X, Position.Y);
        }
    }
}
