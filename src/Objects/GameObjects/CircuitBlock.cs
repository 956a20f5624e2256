/*
 * A pushable block that carries a circuit cell one tile above its 32x32 body. When the hero stands
 * against it and holds that direction, the block slides 1.5 pixels per update after a 25-update
 * wind-up. CircuitSocket calls Lock once the cell lines up; that sets isLit, which stops the push
 * logic and fades the cyan light in. CircuitPath reads isLit and circuitBounds to become
 * energized. Four sword hits send the block back to its start, hidden for 60 updates. OnDestroy
 * instead adds a hidden replacement at the start and re-runs Initialize on sockets and paths so
 * their cached block lists are rebuilt.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using System;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects
{
    class CircuitBlock : DynamicObject, Engine.Core.Objects.ILightSource, ISwordable
    {
        /// <summary>
        /// Area directly above the body (same X, Y - 32), rebuilt on each update; sockets and paths
        /// test this rectangle, not the body.
        /// </summary>
        public Rectangle circuitBounds;
        /// <summary>
        /// Lock sets it; once true, Update skips pushing and respawning, HitBySword ignores hits
        /// and Draw uses the lit frame.
        /// </summary>
        public bool isLit;
        /// <summary>
        /// Eased 7% of the remaining gap per update toward 1 when lit and toward 0 otherwise, e.g.
        /// 0, then 0.07, then 0.135.
        /// </summary>
        float lightIntensity;

        /// <summary>
        /// Counts down from 25 while the hero pushes; 25 means no push is in progress and 0 means
        /// the block is moving.
        /// </summary>
        int _pushCounter = 25;
        /// <summary>
        /// Consecutive pushing updates in which the hero's point cast no longer reaches the block.
        /// </summary>
        int _countToCancelPush = 0;
        int _damageTaken;
        int _invulCounter;
        int pushCounter = 25;
        /// <summary>
        /// Set to 20 on each hit and lowered by 1 per visible update; Draw applies the white tint
        /// while it is above 12, so the flash covers about the first 8 updates.
        /// </summary>
        int invulCounter;

        /// <summary>
        /// Hidden phase after Respawn, or for a replacement made in OnDestroy: the block isn't
        /// solid or drawn, and Update only advances respawnCounter.
        /// </summary>
        bool invisible;

        /// <summary>
        /// Direction of the current push; VerifyEndPushing ends the push if that key is released or
        /// the opposite key is pressed.
        /// </summary>
        Object2D.Facing _pushedDirection;

        /// <summary>
        /// Only passed on to the replacement built in OnDestroy.
        /// </summary>
        Vector2 targetPosition;
        List<Rectangle> particleTexturesSources;

        int damageTaken;

        /// <summary>
        /// Where Respawn moves the block and where OnDestroy places the replacement.
        /// </summary>
        Vector2 initialPosition;

        PointLight light = new PointLight();
        /// <summary>
        /// Channel of the looping push sound started in the constructor; Respawn and OnDestroy stop
        /// it.
        /// </summary>
        FMOD.Channel pushSound;

        int respawnCounter;

        /// <summary>
        /// The texture depends on the stage, e.g. stage 2 loads "Objects/pyr_mirror_1".
        /// </summary>
        public CircuitBlock(Vector2 position, float targetX, float targetY) : base(Loader.LoadTexture("Objects/pyr_mirror_" + (Sandbox.Self.currentStage - 1), Loader.ContentGroup.LEVEL))
        {
            this.Position = position;
            this.collidesWithSolid = true;
            this.isSolid = true;
            this.ApplyGravity = true;
            this.setOrigin(0, 0);
            this.isHookable = true;
            this.targetPosition = new Vector2(targetX, targetY);
            this.initialPosition = position;
            this.crushesVertically = true;
            this.crushesHorizontally = false;

            SoundManager.CreateSound("Empurrar objeto", "Content/Sound/Level 4/Empurrar objeto.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            SoundManager.CreateSound("Quebrando objeto", "Content/Sound/Level 4/Quebrando objeto.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            // Cuts the texture into 6 by 8 fragment rectangles, used when OnDestroy scatters
            // particles.
            this.particleTexturesSources = MelneTia.Engine.Utils.JewUtils.ShatterSource(this.texture, 6, 8);
            pushSound = SoundManager.PlaySceneSoundFX("Empurrar objeto", true);
        }

        /// <summary>
        /// Fills the shared PointLight with a cyan colour, scale 128 and the current intensity,
        /// placed 16 pixels right of the left edge at the circuit cell's vertical centre;
        /// UpdateLight keeps intensity and position current afterwards.
        /// </summary>
        public Penumbra.Light GetLight()
        {
            light.Color = new Color(128, 255, 255);
            light.Intensity = lightIntensity;
            light.SetScale = 128f;
            light.Enabled = true;
            light.Position = new Vector2(Position.X + 16, (float)circuitBounds.Center.Y);
            light.ShadowType = Sandbox.Self.shadowtype;

            return light;
        }

        /// <summary>
        /// Nothing is refreshed while scene lighting is off.
        /// </summary>
        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
            {
                return;
            }

            light.Intensity = lightIntensity;
            light.Position = new Vector2(Position.X + 16, (float)circuitBounds.Center.Y);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // All interaction runs only while unlit; a locked block keeps only its light fade and
            // the base update.
            if (!isLit)
            {
                // Recomputing here also sets isSolid from invisible, so a hidden block stops being
                // solid on its first update.
                CalculateCollisionBounds();

                if (invisible)
                {
                    respawnCounter++;

                    // The block reappears on the 60th update after the counter was reset to 0.
                    if (respawnCounter >= 60)
                    {
                        this.alpha = 1;
                        invisible = false;
                    }
                }

                // Still hidden: invulnerability, pushing, the light fade and base.Update are all
                // skipped.
                if (invisible)
                {
                    return;
                }

                if (invulCounter > 0)
                {
                    invulCounter--;
                }

                String currentHeroState = Sandbox.Self.hero.currentState.name;

                // Tests whether the hero's point cast toward each side reaches this block; with
                // the matching direction held, that starts or continues a push.
                bool pointCastLeft = Sandbox.Self.hero.PointCast(Facing.LEFT, this);
                bool pointCastRight = Sandbox.Self.hero.PointCast(Facing.RIGHT, this);
                bool pressedRight = Controller.KeyDown(KeyAction.Command.RIGHT);
                bool pressedLeft = Controller.KeyDown(KeyAction.Command.LEFT);
                bool pressedUp = Controller.KeyDown(KeyAction.Command.UP);
                bool isHeroPushingAnimation = currentHeroState == "pushing";
                bool isHeroOnGround = Sandbox.Self.hero.OnGround;

                // VerifyPushing runs first, so a push that starts in this update is already below
                // 25 when VerifyEndPushing checks it.
                VerifyPushing(currentHeroState, pointCastRight, pressedRight, pointCastLeft, pressedLeft, isHeroOnGround);
                VerifyEndPushing(isHeroPushingAnimation, isHeroOnGround, pressedLeft, pressedRight, pressedUp, pointCastLeft, pointCastRight);
            }

            lightIntensity = MathHelper.Lerp(lightIntensity, isLit ? 1 : 0, 0.07f);
            UpdateLight();

            base.Update(gameTime);
        }

        private void VerifyPushing(String currentHeroState, bool pointCastRight, bool pressedRight, bool pointCastLeft, bool pressedLeft, bool isHeroOnGround)
        {
            // No pushing while the hero's state name contains hookshot, crossbow or jump; the
            // counter stays where it was.
            if (currentHeroState.Contains("hookshot"))
                return;

            if (currentHeroState.Contains("crossbow"))
                return;

            if (currentHeroState.Contains("jump"))
                return;

            if (pointCastRight && pressedRight)
            {
                _pushCounter--;

                // Holding right from rest, updates 1 to 24 lower the counter to 1 with the hero
                // pushing but the block still; on update 25 the counter reaches 0, and from then
                // on each update adds 1.5 to X, i.e. 15 pixels over 10 updates.
                if (_pushCounter <= 0)
                {
                    _pushCounter = 0;
                    this.Position.X += 1.5f;
                    Sandbox.Self.hero.ChangeState("pushing", false);
                    
                    _pushedDirection = Facing.RIGHT;
                }
                else
                {
                    _pushedDirection = Facing.RIGHT;
                    Sandbox.Self.hero.ChangeState("pushing", true);
                }
            }
            else if (pointCastLeft && pressedLeft)
            {
                _pushCounter--;

                if (_pushCounter <= 0)
                {
                    _pushCounter = 0;
                    this.Position.X -= 1.5f;

                    _pushedDirection = Facing.LEFT;
                    Sandbox.Self.hero.ChangeState("pushing", false);
                }
                else
                {
                    _pushedDirection = Facing.LEFT;
                    Sandbox.Self.hero.ChangeState("pushing", true);
                }
            }
        }

        private void VerifyEndPushing(bool isHeroPushingAnimation, bool isHeroOnGround, bool pressedLeft,
            bool pressedRight, bool pressedUp, bool pointCastLeft, bool pointCastRight)
        {
            // At 25 no push is in progress, so there is nothing to end.
            if (_pushCounter == 25)
                return;

            // If the hero has already left the pushing state, the push ends without forcing idle.
            if (isHeroPushingAnimation)
            {
                if (_pushedDirection == Facing.LEFT)
                {
                    // Releasing the push key or pressing the opposite one ends the push at once.
                    if (!pressedLeft || pressedRight)
                    {
                        EndPushing(true);
                    }

                    if (!pointCastLeft)
                    {
                        // The post-increment compares the old value, so the push ends on the
                        // fourth consecutive update without contact (old values 0, 1, 2, 3).
                        if ((_countToCancelPush++) == 3)
                        {
                            EndPushing(true);
                            return;
                        }
                    }
                    else
                    {
                        _countToCancelPush = 0;
                    }
                }
                else if (_pushedDirection == Facing.RIGHT)
                {
                    if (!pressedRight || pressedLeft)
                    {
                        EndPushing(true);
                    }

                    if (!pointCastRight)
                    {
                        if ((_countToCancelPush++) == 3)
                        {
                            EndPushing(true);
                            return;
                        }
                    }
                    else
                    {
                        _countToCancelPush = 0;
                    }
                }
            }
            else
            {
                EndPushing(false);
            }
        }

        private void VerifySoundFx(bool isHeroPushingAnimation)
        {
            if (this.onScreen & isHeroPushingAnimation && _pushCounter == 0)
            {
                pushSound.setPaused(false);
            }
            else
            {
                pushSound.setPaused(true);
            }
        }

        /// <summary>
        /// Resetting both counters means a new push needs the full 25-update wind-up again.
        /// </summary>
        private void EndPushing(bool changeAnimation)
        {
            _pushCounter = 25;
            _countToCancelPush = 0;
            if (changeAnimation)
            {
                Sandbox.Self.hero.ChangeState("idle", false);
            }
            
        }

        /// <summary>
        /// Snaps only X so the 32-pixel body is centred on X (left edge at X - 16); CircuitSocket
        /// passes its own centre X.
        /// </summary>
        public void Lock(int X)
        {
            this.Position.X = X - 16;
            this.isLit = true;
        }

        /// <summary>
        /// Both rectangles are fixed 32x32 squares at the rounded position, with the circuit cell
        /// directly above the body; together they span the 64-pixel sprite.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            this.isSolid = !invisible;

            this.collisionBounds = new Rectangle(Position.intX(), Position.intY(), 32, 32);
            this.circuitBounds = new Rectangle(Position.intX(), Position.intY() - 32, 32, 32);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (invisible)
            {
                return;
            }

            Texture2D drawTex;

            if (invulCounter > 12)
            {
                Engine.Core.ShaderManager.tintEffect.Parameters["tintColor"].SetValue(Color.White.ToVector4());
                drawTex = HeroGame.Self.ExtraBatch.ApplyShader(this.texture, this.texture.Bounds, this.texture.Bounds, Color.White, Engine.Core.ShaderManager.tintEffect);
            }
            else
            {
                drawTex = this.texture;
            }

            // The sprite is drawn 32 pixels above Position to cover the circuit cell, using the
            // sheet's left 32x64 column when unlit and the right one when lit.
            spriteBatch.Draw(drawTex, new Vector2(
                    Position.intX(),
                    Position.intY() - 32),
                    isLit ? new Rectangle(32, 0, 32, 64) : new Rectangle(0, 0, 32, 64),
                    Color.White);
        }

        /// <summary>
        /// The replacement starts hidden and shows after its own 60-update count; sockets and paths
        /// cache block lists in Initialize, so calling it again rebuilds those lists.
        /// </summary>
        public override void OnDestroy()
        {
            CircuitBlock clone = new CircuitBlock(initialPosition, targetPosition.X, targetPosition.Y);
            clone.invisible = true;
            clone.alpha = 0f;

            Sandbox.Self.AddObject(clone);

            foreach (var item in Sandbox.Self.GetObjects<CircuitSocket>())
            {
                item.Initialize();
            }

            foreach (var item in Sandbox.Self.GetObjects<CircuitPath>())
            {
                item.Initialize();
            }

            foreach (Rectangle item in this.particleTexturesSources)
            {
                // Fragments scatter over the body and the cell above it, a 32x64 area reached by
                // growing the body 32 pixels upward.
                Rectangle t_bounds = collisionBounds;
                t_bounds.Height += 32;
                t_bounds.Y -= 32;

                Vector2 pos = RNG.NextVector2(t_bounds);
                var particle = new Particle(this.texture, pos);

                particle.velocity = new Vector2(RNG.NextFloat(-1.5f, 1.5f), RNG.NextFloat(-2f, -1f));
                particle.acceleration = new Vector2(0, 0.1f);
                particle.alphaDecay = 0.025f;
                particle.alpha = 1f;
                particle.rotation = RNG.NextFloat(-0.2f, 0.2f);
                particle.origin = new Vector2(0.5f, 0.5f);

                particle.ChangeSourceRect(item);

                Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
            }

            SoundManager.PlaySceneSoundFX("Quebrando objeto", false);
            pushSound.stop();
        }

        /// <summary>
        /// Reuses this instance, unlike OnDestroy: it hides the block, clears the damage count and
        /// moves it back to initialPosition; Update shows it again 60 updates later.
        /// </summary>
        public void Respawn()
        {
            invisible = true;
            alpha = 0;
            damageTaken = 0;

            respawnCounter = 0;

            Position.X = initialPosition.X;
            Position.Y = initialPosition.Y;

            SoundManager.PlaySceneSoundFX("Quebrando objeto", false);
            pushSound.stop();
        }

        public void HitBySword()
        {
            // Hits during the 20-update invulnerable window or after locking do nothing; the
            // fourth counted hit (damageTaken 4) triggers Respawn.
            if (invulCounter > 0 || isLit)
                return;

            invulCounter = 20;
            damageTaken++;

            if (damageTaken > 3)
            {
                Respawn();
            }
        }
    }
}
