/*
 * Base class for pickups. Each pickup fades in while rising, bobs on a sine wave, pulses a glow
 * behind itself and emits sparkle particles. On first contact with the hero it puts the hero into
 * the "collectingItem" state, registers itself as the hero's collectingItem and snaps above the
 * hero. onCollectSwitch is resolved from the save's global switches, and OnCollect is a hook that
 * subclasses fill. Neither is set or invoked here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Core.Objects;
using static MelneTia.Save;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    class Item : Object2D
    {
        /// <summary>
        /// Switch that is set as true when the item is collected
        /// </summary>
        public Switch onCollectSwitch;

        Texture2D glow;
        public float glowCounter = 0;
        public float glowScale = 0;

        public bool collecting;

        public Color glowColor = Color.White;

        public Vector2 initialPosition;

        public Action OnCollect;

        public Action OnTouch;

        /// <summary>
        /// Frames counted toward the next sparkle.
        /// </summary>
        int sparkleCounter = 0;

        public Item(Texture2D texture, string onCollectSwitch, Vector2 position) : base(texture)
        {
            this.collidesWithSolid = false;
            this.isSolid = false;

            // initialPosition is the anchor from which Update recomputes Position.Y every frame,
            // so writing only Position.Y is overwritten on the next update.
            this.Position = this.initialPosition = (position);

            this.glow = Loader.LoadTexture("Objects/itemGlow", Loader.ContentGroup.LEVEL);

            this.onCollectSwitch = StageSave.saveInfo.globalSwitches.GetSwitch(onCollectSwitch);

            // Only textured items centre their origin; subclasses with a null texture draw their
            // own centred animation.
            if(texture != null)
            {
                this.setOrigin(0.5f, 0.5f);
            }

            // The item starts invisible, and Update fades it in.
            this.alpha = 0;
            this.spriteLayer = 3;
            // On touch, the hero's facing is saved and then cleared to unflipped, and the item
            // becomes fully visible at the hero's centre offset by (+4, -15). It re-anchors there
            // so the bob happens above the hero.
            OnTouch += new Action(
                delegate {
                    var hero = Sandbox.Self.hero;
                    hero.PreCollectingItemOrientation = hero.animation.flip;
                    hero.animation.flip = SpriteEffects.None;
                    this.alpha = 1;
                    this.Position.X = hero.collisionBounds.Center.X + 4;
                    this.Position.Y = hero.collisionBounds.Center.Y - 15;
                    this.initialPosition = this.Position;
                }
            );
            // The collect sound is created on every construction and played by name in OnCollide.
            SoundManager.CreateSound("ItemCollect", "Content/Sound/All/item.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void CalculateCollisionBounds()
        {
            base.CalculateCollisionBounds();
        }

        public override void Update(GameTime gameTime)
        {
            // Before collection the anchor rises 1 pixel and alpha gains 0.05 each frame, so the
            // fade takes about 20 frames and lifts the item about 20 pixels.
            if (this.alpha < 1 && !collecting)
            {
                initialPosition.Y--;
                this.alpha += 0.05f;
            }

            // Once alpha passes 0.5, one sparkle is spawned every 20 frames.
            if(this.alpha > 0.5f)
            {
                sparkleCounter++;
                if(sparkleCounter == 20)
                {
                    sparkleCounter = 0;
                    AddParticle();
                }
            }

            glowCounter += 0.06f;
            // At 0.06 per frame one sine period is about 105 frames; glowScale swings between 0.75
            // and 1.25.
            glowScale = 1 + (float)(Math.Sin(glowCounter) * 0.25f);

            // The item bobs ±3 pixels around its anchor.
            this.Position.Y = initialPosition.Y + ((float)Math.Sin(glowCounter) * 3f);

            base.Update(gameTime);
        }

        private void AddParticle()
        {
            // The sparkle spawns at a random point inside the collision box.
            AnimatedParticle part = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle", Loader.ContentGroup.LEVEL), RNG.NextVector2(collisionBounds), 4, 4, Core.Animation.LoopType.LoopOnce);

            // The direction toward the centre is normalised and multiplied by -0.1, so the sparkle
            // drifts outward at 0.1 per frame.
            part.velocity = collisionBounds.Center.ToVector2() - part.position;

            part.velocity.Normalize();
            part.velocity *= -0.1f;
            // About half of the sparkles are rotated 0.785 radians, roughly 45 degrees.
            part.angle = (RNG.NextFloat(0, 1) > 0.5f)?0:0.785f;
            part.color = Color.LightGoldenrodYellow;

            Sandbox.Self.particleLayers[3].AddSimpleParticle(part);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if(otherObject is Hero)
            {
                // The collecting flag makes the hero state change, OnTouch and the sound happen
                // only once per item.
                if (collecting == false)
                {
                    (otherObject as Hero).ChangeState("collectingItem",false);
                    (otherObject as Hero).collectingItem = this;
                    collecting = true;
                    

                    if (OnTouch != null)
                    {
                        OnTouch();
                    }
                    // The generic collect sound is skipped for items with these names.
                    if (name != "fireBall" && name != "invisPotion" && name != "shieldScroll" && name != "dashScroll" && name != "jumpScroll" && name != "hookshot" && name != "crossbow")
                    {
                        SoundManager.PlaySound("ItemCollect", false, ChannelGroupManager.SceneFX);
                    }
                }
            }
            // base.OnCollide runs for every colliding object, whether or not collection began.
            base.OnCollide(otherObject);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The glow is centred on Position + drawOffset with 80% of glowColor, scaled by alpha
            // and by the pulsing glowScale.
            spriteBatch.Draw(glow, Position + drawOffset, null, glowColor * 0.8f  * this.alpha, 0f, new Vector2(glow.Width / 2f, glow.Height / 2f), glowScale, SpriteEffects.None, 0);
            base.Draw(spriteBatch);
        }
    }
}
