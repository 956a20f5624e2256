/*
 * A rising poison gas area that activates from a local switch, waits 720 updates, then grows
 * upward while emitting particles and hurting any Hero inside. The hitbox is 456 pixels wide; its
 * bottom stays at the initial position and its height is the growing height field. Particles spawn
 * inside the visible part of that hitbox. They are updated and drawn here with additive blending.
 */
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects {
    class GasStream : Object2D {
        Vector2 initialPosition;
        Switch activationSwitch;
        bool activated;
        float height;
        /// <summary>
        /// Countdown, in updates, before growth starts once the switch is on.
        /// </summary>
        int delay = 720;

        List<Particle> particles = new List<Particle>();

        public GasStream(string targetSwitch, Vector2 position) {
            initialPosition = position;
            activationSwitch = SwitchManager.local.GetSwitch(targetSwitch);
            spriteLayer = 4;
        }

        public override void Update(GameTime gameTime) {
            // Nothing happens until the switch first turns on. After that, existing particles keep
            // updating even if the switch goes off, but growth, emission and damage stop.
            if (!activationSwitch.value && !activated) return;
            activated = true;
            if (activationSwitch.value) {
                if (delay > 0) {
                    delay--;
                    return;
                }
                else {
                    // Grows by 120/900 of a pixel per update, reaching 120 pixels after 900
                    // updates.
                    height += 120 / 900f;
                    AddParticle();
                }
            }
            // Iterates backwards so RemoveAt does not skip the next particle.
            for (int i = (particles.Count - 1); i >= 0; i--) {
                particles[i].Update();
                if (particles[i].IsKill()) particles.RemoveAt(i);
            }
            base.Update(gameTime);
        }

        void AddParticle() {
            // The particle spawns at a random point in the on-screen part of the gas area.
            Rectangle intersection = Rectangle.Intersect(Sandbox.Self.camera.GetCameraBounds(), collisionBounds);
            Particle particle = new Particle(Loader.LoadTexture("Particles/poisoncloud" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL), RNG.NextVector2(intersection));
            particle.alpha = 0.7f;
            particle.alphaDecay = 0.005f;
            particle.scale = 0.005f;
            particle.scaleVariation = RNG.NextFloat(0.012f, 0.022f);
            particle.rotation = RNG.NextFloat(-0.01f, 0.01f);
            particle.velocity = RNG.NextVector2(-0.05f, 0.05f, -0.025f, 0.04f);
            particles.Add(particle);
        }

        public override void OnCollide(Object2D otherObject) {
            if (activationSwitch.value && otherObject is Hero) {
                (otherObject as Hero).Hurt(2, collisionBounds, false);
            }
            base.OnCollide(otherObject);
        }

        public override void CalculateCollisionBounds() {
            int height = (int)this.height;
            // Height is truncated to int: after 7 updates it is about 0.93 and the box is empty,
            // and after 8 it is about 1.07 and the box is 1 pixel tall.
            collisionBounds = new Rectangle(initialPosition.intX(), initialPosition.intY() - height, 456, height);
        }

        public override void Draw(SpriteBatch spriteBatch) {
            // Saves and restores the device blend state, so additive blending affects only these
            // particles.
            BlendState before = spriteBatch.GraphicsDevice.BlendState;
            spriteBatch.GraphicsDevice.BlendState = BlendState.Additive;
            foreach (Particle p in particles) {
                p.Draw(spriteBatch);
            }
            spriteBatch.GraphicsDevice.BlendState = before;
        }
    }
}
