/*
 * Implements a box the hero pushes by holding a direction against it while on the ground.
 * _pushCounter is the shared push state: 25 means idle, it counts down while the hero leans in,
 * and 0 means the box is being driven. Update runs the steps in order: respawn wait, input and
 * contact reads, push start, push end, sound, ground and wall checks, physics, then carrying a
 * hero who stands on top. Ice boxes shatter and reset to their start after four sword hits. Slime
 * boxes die instead, and fire turns them into a Slime. Destruction scatters texture pieces as
 * particles.
 */
using MelneTia.Scenes;
using MelneTia.Objects.Projectiles;
using MelneTia.Objects.Enemies;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Engine.Utils;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Core;
using FMOD;

namespace MelneTia.Objects.GameObjects
{
    class PushableIceBox : DynamicObject, IBurnable, ISwordable
    {
        /// <summary>
        /// Sword hits since the last reset; the fourth hit breaks the box.
        /// </summary>
        private int damageTaken;
        private Vector2 initialPosition;
        /// <summary>
        /// 25 is the idle marker that VerifyEndPushing checks. Movement is only added once the
        /// value reaches 0.
        /// </summary>
        private int _pushCounter = 25;
        /// <summary>
        /// Set by Respawn or on a replacement box. While set, the box is not solid and Update does
        /// nothing but count toward reappearing.
        /// </summary>
        bool invisible;
        /// <summary>
        /// Frames of sword immunity after a hit; Draw flashes the box white while the value is
        /// above 12.
        /// </summary>
        private int invulCounter = 0;
        public bool noRespawn;
        public bool onIce = false;
        private Facing _pushedDirection;
        private List<Rectangle> shatterTexturesSources;
        private bool slime;

        private Channel pushSound;

        /// <summary>
        /// Consecutive frames during a push in which the hero's contact cast missed the box.
        /// </summary>
        private int _countToCancelPush;

        private int respawnCounter;

        public PushableIceBox(bool slime, Vector2 position) : base(Loader.LoadTexture("Objects/box_"+(slime?"slime":"ice")))
        {
            initialPosition = position;
            Position = initialPosition;
            this.slime = slime;

            collidesWithSolid = true;
            isSolid = true;
            ApplyGravity = true;
            setOrigin(0.5f, 0);

            isHookable = true;
            crushesVertically = true;

            SoundManager.CreateSound("Quebrando madeira", "Content/Sound/Level 6/Quebrando madeira.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Empurrando bloco de madeira", "Content/Sound/Level 6/Empurrando bloco de madeira.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            SoundManager.CreateSound("drop_ice", "Content/Enemies/bossDragon/Dragao Blue Crystal bloco d gelo caindo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            // The looping push sound's channel is kept so VerifySoundFx can pause and resume it
            // each frame instead of restarting it.
            pushSound = SoundManager.PlaySceneSoundFX("Empurrando bloco de madeira",true);

            // Pieces are laid out in rows of four by the i % 4 and i / 4 offsets in OnDestroy and
            // Respawn.
            shatterTexturesSources = JewUtils.ShatterSource(texture, 4, 4);
        }

        public void Burn(HeroFireball fireball)
        {
            // Only slime boxes react to fire. The box is replaced by a Slime at the same position
            // and with the same name, and ice boxes ignore fireballs.
            if (slime)
            {
                kill = true;
                Sandbox.Self.AddObject(new Slime
                {
                    Position = Position,
                    invulTime = 6,
                    name = name
                }
                );
            }
        }

        public bool GetBurnHurtImmunity(HeroFireball fireball)
        {
            return false;
        }
         
        public void HitBySword()
        {
            // Hits within 20 frames of the last counted hit are ignored.
            if (invulCounter > 0)
                return;

            invulCounter = 20;
            damageTaken++;

            // The check is greater than 3, so the fourth counted hit triggers it.
            if (damageTaken > 3)
            {
                if (!slime)
                {
                    // An ice box resets in place rather than being destroyed.
                    Respawn();
                }
                else
                {
                    kill = true;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Runs first so isSolid follows invisible before anything else this frame reads the
            // bounds.
            CalculateCollisionBounds();

            if (invisible)
            {
                respawnCounter++;
                // The box reappears 60 frames after Respawn.
                if (respawnCounter >= 60)
                {
                    alpha = 1f;
                    invisible = false;
                }
            }

            if (invisible)
                return;

            if (invulCounter > 0)
                invulCounter--;



            string currentHeroState = Sandbox.Self.hero.currentState.name;

            // The names follow the push direction, not the cast argument. The hero's LEFT cast
            // against the box is paired with pressing right, and the RIGHT cast with pressing
            // left.
            bool pointCastRight = Sandbox.Self.hero.PointCast(Facing.LEFT, this);
            bool pointCastLeft = Sandbox.Self.hero.PointCast(Facing.RIGHT, this);
            bool pressedRight = Controller.KeyDown(KeyAction.Command.RIGHT);
            bool pressedLeft = Controller.KeyDown(KeyAction.Command.LEFT);
            bool isHeroOnGround = Sandbox.Self.hero.OnGround;

            VerifyPushing(currentHeroState, pointCastRight, isHeroOnGround, pressedRight, pointCastLeft, pressedLeft);

            // Read again because VerifyPushing may have just switched the hero into "pushing".
            currentHeroState = Sandbox.Self.hero.currentState.name;
            bool heroPushingAnimation = currentHeroState == "pushing";


            VerifyEndPushing(heroPushingAnimation,isHeroOnGround, pressedLeft,pressedRight,pointCastLeft,pointCastRight);

            VerifySoundFx(heroPushingAnimation);

            VerifyIsOnIce();

            VerifyCollisionWithWalls();
            
            base.Update(gameTime);

            if (Sandbox.Self.hero.PointCast(Facing.DOWN, this))
            {
                // A hero standing on the box is moved by the box's displacement this frame, so the
                // hero rides along.
                Sandbox.Self.hero.Position += (Position - previousPosition);
            }
        }

        private void VerifyPushing(string currentHeroState, bool pointCastRight, bool isHeroOnGround, bool pressedRight, bool pointCastLeft, bool pressedLeft)
        {
            // No pushing while the hero is in a hookshot or crossbow state.
            if (currentHeroState.Contains("hookshot"))
                return;
            if (currentHeroState.Contains("crossbow"))
                return;

            if (pointCastRight && isHeroOnGround && pressedRight)
            {
                // The hero leans for 25 frames, with the counter going from 25 to 0, before the
                // box gains any speed.
                _pushCounter--;
                if(_pushCounter <= 0)
                {
                    _pushCounter = 0;
                    // Speed grows by 0.1 per frame only while the box trails the hero by more than
                    // 0.5. With the hero at 2, the box climbs from 0 to about 1.5 and then holds.
                    if (Velocity.X < Sandbox.Self.hero.Velocity.X - 0.5f)
                    {
                        Velocity.X += 0.1f;
                        Console.WriteLine("Aumentou velo");
                    }
                    _pushedDirection = Facing.RIGHT;
                    Sandbox.Self.hero.ChangeState("pushing",false);
                }
                else
                {
                    _pushedDirection = Facing.RIGHT;
                    Sandbox.Self.hero.ChangeState("pushing",true);

                }
            }else
                if (pointCastLeft && isHeroOnGround && pressedLeft)
            {
                _pushCounter--;
                if (_pushCounter <= 0)
                {
                    _pushCounter = 0;
                    if (Velocity.X > Sandbox.Self.hero.Velocity.X + 0.5f)
                    {
                        Velocity.X -= 0.1f;
                        Console.WriteLine("Aumentou velo");
                    }

                    _pushedDirection = Facing.LEFT;
                    Sandbox.Self.hero.ChangeState("pushing");
                }
                else
                {
                    _pushedDirection = Facing.LEFT;
                    Sandbox.Self.hero.ChangeState("pushing",true);
                }
            }
        }

        private void VerifyEndPushing(bool isHeroPushingAnimation, bool isHeroOnGround, bool pressedLeft, bool pressedRight, bool pointCastLeft, bool pointCastRight)
        {
            // Nothing to end when no push has started.
            if (_pushCounter == 25)
                return;

            if (isHeroPushingAnimation)
            {
                // Leaving the ground ends the push without forcing idle. The direction checks
                // below still run this frame.
                if (!isHeroOnGround)
                {
                    EndPushing(false);
                }

                switch (_pushedDirection)
                {
                    case  Facing.LEFT:
                        // Releasing the direction, or pressing the opposite one, ends the push and
                        // returns the hero to idle.
                        if(!pressedLeft || pressedRight)
                        {
                            EndPushing(true);
                        }

                        if (!pointCastLeft)
                        {
                            // The post-increment compares the old value, so the push ends on the
                            // fourth consecutive frame without contact. A frame with contact
                            // resets the count.
                            if (_countToCancelPush++ == 3)
                            {
                                EndPushing(true);
                                return;
                            }
                           
                        }
                        else
                            _countToCancelPush = 0;
                        return;
                    case  Facing.RIGHT:
                        if (!pressedRight || pressedLeft)
                        {
                            EndPushing(true);
                        }

                        if (!pointCastRight)
                        {
                            if (_countToCancelPush++ == 3)
                            {
                                EndPushing(true);
                                return;
                            }
                        }
                        else
                            _countToCancelPush = 0;
                        return;
                }
            }
            else
            {
                // The hero's state changed away from "pushing" elsewhere, so only the push
                // bookkeeping is reset.
                EndPushing(false);
            }
        }

        private void EndPushing(bool changeAnimation)
        {
            // Restoring 25 marks the box idle, so the next push needs the full lean-in again.
            _pushCounter = 25;
            _countToCancelPush = 0;

            if (changeAnimation)
                Sandbox.Self.hero.ChangeState("idle");
        }

        private void VerifyCollisionWithWalls()
        {
            // Probes 4 pixels beyond each side at mid height; a solid on either side cancels
            // horizontal motion.
            if (Sandbox.Self.PointCastSolid(new Point(collisionBounds.Right + 4, collisionBounds.Center.Y)) ||
                Sandbox.Self.PointCastSolid(new Point(collisionBounds.Left - 4, collisionBounds.Center.Y)))
            {
                Velocity.X = 0;
            }
        }

        private void VerifyIsOnIce()
        {
            // onIce is only updated while one bottom corner stands on solid ground, so in the air
            // it keeps its last value.
            if (Sandbox.Self.PointCastSolid(new Point(collisionBounds.Left , collisionBounds.Bottom + 2)) ||
                Sandbox.Self.PointCastSolid(new Point(collisionBounds.Right, collisionBounds.Bottom + 2)))
            {
                onIce = Sandbox.Self.PointCastIce(new Point(collisionBounds.Left, collisionBounds.Bottom + 2)) || Sandbox.Self.PointCastIce(new Point(collisionBounds.Right, collisionBounds.Bottom + 2));
                // On non-ice ground the box stops whenever it is not being driven (counter above
                // 0), so it only keeps sliding after a push on ice.
                if (!onIce && _pushCounter > 0)
                {
                    Velocity.X = 0;
                }
            }
        }

        private void VerifySoundFx(bool isHeroPushingAnimation)
        {
            // Plays only while on screen, with the hero in the pushing state and the lean-in
            // finished.
            if (onScreen && isHeroPushingAnimation && _pushCounter == 0)
            {
                pushSound.setPaused(false);
            }
            else
            {
                pushSound.setPaused(true);
            }
        }

        public int GetWeight()
        {
            // Counts double when the hero stands on the box.
            if(Sandbox.Self.hero.PointCast(Facing.DOWN, this))
            {
                return 2;
            }
            return 1;
        }

        public override void OnHitGround()
        {
            // Only landings faster than 3 play the drop sound.
            if(Velocity.Y > 3)
            {
                SoundManager.PlaySceneSoundFX("drop_ice");
            }
            base.OnHitGround();
        }
        public override void OnCollide(Object2D otherObject)
        {
            if(otherObject is HurtArea)
            {
                // Touching a HurtArea destroys the box, which goes through OnDestroy.
                kill = true;
            }
            base.OnCollide(otherObject);
        }
        public override void OnDestroy()
        {
            if (!noRespawn && !slime)
            {
                // A breaking ice box is replaced by a new box at its start position. The
                // replacement begins invisible with alpha 0, so it waits the same 60 frames before
                // appearing.
                Sandbox.Self.AddObject(slime ? (Object2D)new PushableIceBox(slime, initialPosition) : new PushableIceBox(slime, initialPosition) { invisible = true, alpha = 0 });
            }

            if (!slime)
                SoundManager.PlaySceneSoundFX("Quebrando madeira");
            

            for (int i = 0; i < shatterTexturesSources.Count; i++)
            {
                Rectangle source = shatterTexturesSources[i];
                Vector2 finalPosition;
                // Each piece is offset by its column (i % 4) and row (i / 4) times a quarter of
                // the texture size, shifted 8 up and left. With a 32-pixel texture, piece 5 lands
                // at Position plus (0, 0).
                finalPosition.X = -8 + Position.X + (i % 4) * (texture.Width / 4);
                finalPosition.Y = -8 + Position.Y + (i / 4) * (texture.Height / 4);
                Particle particle = new Particle(texture, finalPosition)
                {
                    velocity = new Vector2(RNG.NextFloat(-1.5f, 1.5f), RNG.NextFloat(-2f, -1f)),
                    acceleration = new Vector2(0, 0.1f),
                    alphaDecay = 0.025f,
                    alpha = 1f,
                    rotation = RNG.NextFloat(-0.2f, 0.2f),
                    origin = new Vector2(0.5f, 0.5f)
                };
                particle.ChangeSourceRect(source);
                // Shatter pieces go to particle layer 3.
                Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Shatters like OnDestroy but keeps this object. It resets damage and speed, moves back to
        /// the start position, hides for 60 frames and stops the push sound.
        /// </summary>
        public void Respawn()
        {
            for (int i = 0; i < shatterTexturesSources.Count; i++)
            {
                Rectangle source = shatterTexturesSources[i];
                Vector2 finalPosition;
                finalPosition.X = -8 + Position.X + (i % 4) * (texture.Width / 4);
                finalPosition.Y = -8 + Position.Y + (i / 4) * (texture.Height / 4);
                Particle particle = new Particle(texture, finalPosition)
                {
                    velocity = new Vector2(RNG.NextFloat(-1.5f, 1.5f), RNG.NextFloat(-2f, -1f)),
                    acceleration = new Vector2(0, 0.1f),
                    alphaDecay = 0.025f,
                    alpha = 1f,
                    rotation = RNG.NextFloat(-0.2f, 0.2f),
                    origin = new Vector2(0.5f, 0.5f)
                };
                particle.ChangeSourceRect(source);
                Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
            }
            invisible = true;
            alpha = 0;
            damageTaken = 0;
            respawnCounter = 0;
            Velocity = Vector2.Zero;
            Position.X = initialPosition.X;
            Position.Y = initialPosition.Y;

            SoundManager.PlaySceneSoundFX("Quebrando madeira");
            pushSound.stop();
        }

        public override void CalculateCollisionBounds()
        {
            // An invisible box is not solid, so nothing collides with it during the respawn wait.
            isSolid = !invisible;
            base.CalculateCollisionBounds();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // For the first hit frames (values 13 to 20), the texture is rendered through the tint
            // shader set to white. The result is drawn with the object's own position, offset,
            // source rectangle, alpha, rotation, origin, scale, effect and depth.
            if(invulCounter > 12)
            {
                ShaderManager.tintEffect.Parameters["tintColor"].SetValue(Color.White.ToVector4());
                RenderTarget2D whiteTarget = HeroGame.Self.ExtraBatch.ApplyShader(texture, texture.Bounds, texture.Bounds, Color.White, ShaderManager.tintEffect);
                spriteBatch.Draw(whiteTarget, new Vector2(
                    (int)Position.X + drawOffset.intX(),
                    (int)Position.Y + drawOffset.intY()
                    ),
                    sourceRectangle,
                    Color.Multiply(color, alpha),
                    _rotation,
                    Origin,
                    _scale,
                    effect,
                    depth);
            }
            else
            {
                base.Draw(spriteBatch);
            }
        }
    }
}
