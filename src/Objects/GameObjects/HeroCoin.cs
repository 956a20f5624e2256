/*
 * Implements a one-time collectible token that bobs in place, sheds sparkles while on camera and
 * carries its own light. Collection is checked by hand each Update against the hero's bounds,
 * since the coin ignores normal collision. On pickup it sets a stage switch, bumps the saved token
 * count and shows the HUD token box. Initialize reads that switch, so a coin collected earlier is
 * killed before it is seen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using System;
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    class HeroCoin : Object2D, ILightSource
    {
        int particleCounter;
        float floatCounter;
        Vector2 initialPosition;
        Switch targetSwitch;
        Hero heroRef;

        public HeroCoin(Vector2 position) : base(Loader.LoadTexture("Objects/life_coin", Loader.ContentGroup.LEVEL))
        {
            // Shifts the given point by half the texture size, so Position and initialPosition
            // refer to the coin's middle rather than its corner.
            position += new Vector2(texture.Width / 2, texture.Height / 2);
            collidesWithSolid = false;
            isSolid = false;
            ignoresCollision = true;
            initialPosition = Position = position;
            ignoreCollisionWith.Add(typeof(WaterArea));

            SoundManager.CreateSound("coin_G", @"Content/Sound/All/Coin_G.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            ignoreCollisionWith.Add(typeof(Coin));
        }

        public override void Initialize()
        {
            // The switch name comes from this object's index in Sandbox.Self.objList, so
            // reordering the object list changes which saved switch a coin is tied to.
            targetSwitch = SwitchManager.stage.GetSwitch("HeroCoin" + Sandbox.Self.objList.IndexOf(this).ToString());
            heroRef = Sandbox.Self.hero;
            if (targetSwitch.value)
                kill = true;
            CalculateCollisionBounds();
            base.Initialize();
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 32, 32).CenterOnTopLeft();
        }

        public override void Update(GameTime gameTime)
        {
            // Sparkles are counted only while the coin overlaps the camera, one every 30 such
            // updates.
            if (collisionBounds.Intersects(Sandbox.Self.camera.GetCameraBounds()))
            {
                particleCounter += 1;
                if (particleCounter == 30)
                {
                    AddParticle();
                    particleCounter = 0;
                }
            }
            floatCounter += 0.05f;
            // Bobs 3 pixels above and below the start height; at 0.05 radians per update one full
            // bob takes about 126 updates.
            Position.Y = initialPosition.Y + (float)(Math.Sin((double)floatCounter) * 3f);
            base.Update(gameTime);
            VerifyCollisionWithHero();
            UpdateLight();
        }

        void AddParticle()
        {
            var particle = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle", Loader.ContentGroup.LEVEL), RNG.NextVector2(collisionBounds), 4, 4, Core.Animation.LoopType.LoopOnce);
            // The vector from particle to centre, normalised and scaled by -0.1, makes each
            // sparkle drift outward from the centre at speed 0.1.
            particle.velocity = collisionBounds.Center.ToVector2() - particle.position;
            particle.velocity.Normalize();
            particle.velocity *= -0.1f;
            particle.angle = RNG.NextFloat() > 0.5f ? 0 : MathHelper.PiOver4;
            particle.color = Color.LightGoldenrodYellow;
            Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
        }

        void AddExplodeParticles()
        {
            for (int i = 0; i < 3; i++)
            {
                var particle = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle", Loader.ContentGroup.LEVEL), RNG.NextVector2(collisionBounds), 4, 4, Core.Animation.LoopType.InfiniteLoop);
                particle.alphaDecay = 0.1f;
                particle.alpha = 2;
                particle.angle = RNG.NextFloat() > 0.5f ? 0 : MathHelper.PiOver4;
                particle.color = Color.White;
                Sandbox.Self.particleLayers[4].AddSimpleParticle(particle);
            }
        }

        public void VerifyCollisionWithHero()
        {
            if (kill)
                return;

            // heroRef is set in Initialize, so this check needs Initialize to have run first.
            if (heroRef.collisionBounds.Intersects(collisionBounds))
            {
                AddExplodeParticles();
                // Setting the switch is what keeps this coin gone when the stage is loaded again.
                targetSwitch.value = true;
                kill = true;
                SoundManager.PlaySound("coin_G", false, ChannelGroupManager.SceneFX).setVolume(0.5f);
                Save.StageSave.saveInfo.heroTokens++;
                Sandbox.Self.hud.tokenBox.Show();
            }
        }

        PointLight light = new PointLight();

        public Light GetLight()
        {
            light.Color = Color.PaleGoldenrod;
            light.Intensity = 0.75f;
            // The light reaches a little beyond the 32-pixel bounds: scale 32 + 12 = 44.
            light.SetScale = collisionBounds.Width + 12;
            light.Enabled = true;
            light.Position = collisionBounds.Center.ToVector2();
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }

        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
                return;
            light.SetScale = collisionBounds.Width + 12;
            light.Position = collisionBounds.Center.ToVector2();
        }
    }
}
