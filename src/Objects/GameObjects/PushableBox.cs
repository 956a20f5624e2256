/*
 * A box the hero pushes along the ground; it falls under gravity, carries what stands on it and
 * breaks after repeated sword hits. Each Update recomputes bounds and waits out the invisible
 * respawn delay. It then reads the hero's state and input and runs VerifyPushing, VerifyEndPushing
 * and VerifySoundFx in that order before settling on the ground. These three methods share
 * _pushCounter: 25 means no push is in progress, lower values count a held push down, and 0 means
 * the box is moving. GetWeight and MoveCollidingObjectsVertically walk the stack of boxes and the
 * hero resting on top.
 */
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Utils;
using MelneTia.Objects.Events;
using MelneTia.Scenes;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;


using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Point = Microsoft.Xna.Framework.Point;
namespace MelneTia.Objects.GameObjects
{
    class PushableBox : DynamicObject, ISwordable
    {
        /// <summary>
        /// These source rectangles are cut from the texture once, at construction. The particle
        /// code reads index i as column i % 3 and row i / 3.
        /// </summary>
        private List<Rectangle> _particleTexturesSources;
        private readonly Vector2 _initialPosition;
        /// <summary>
        /// The looping push sound starts in the constructor. VerifySoundFx pauses or resumes it
        /// every update, and both breaking paths stop it.
        /// </summary>
        private readonly Channel _pushSound;
        private readonly string _textureName;

        /// <summary>
        /// The rest value 25 is restored by EndPushing. Holding a push decrements it once per
        /// update, so it hits 0 on the 25th update and the box moves 1.5 pixels on that update and
        /// on each one after.
        /// </summary>
        private int _pushCounter = 25; // push animation
        private int _damageTaken;
        private int _invulCounter;
        private int _countToCancelPush;
        private Facing _pushedDirection;
        /// <summary>
        /// While this is set, CalculateCollisionBounds makes the box non-solid and Update stops
        /// after the respawn countdown.
        /// </summary>
        public bool Invisible;
        public PushableBox(Vector2 position, string texture = "") : base(Loader.LoadTexture("Objects/box" + texture, Loader.ContentGroup.LEVEL))
        {
            _textureName = texture;
            _initialPosition = position;
            Position = position;
            collidesWithSolid = true;
            isSolid = true;
            ApplyGravity = true;
            // The origin is the middle of the top edge, and VerifyOnGround's third probe uses
            // Position.X as that middle point.
            setOrigin(0.5F, 0);
            isHookable = true;
            crushesHorizontally = false;
            crushesVertically = true;


            SoundManager.CreateSound("Empurrar objeto", "Content/Sound/Level 4/Empurrar objeto.ogg", MODE.LOOP_NORMAL| MODE._2D);
            SoundManager.CreateSound("Quebrando objeto", "Content/Sound/Level 4/Quebrando objeto.ogg", MODE.LOOP_OFF| MODE._2D);

            _pushSound = SoundManager.PlaySceneSoundFX("Empurrar objeto", true);

            _particleTexturesSources = JewUtils.ShatterSource(this.texture, 3, 3);
        }

        private int respawnCounter;
        public override void Update(GameTime gameTime)
        {
            CalculateCollisionBounds();

            // A replacement or respawned box stays invisible for 60 updates and then shows at full
            // alpha.
            if (Invisible)
            {
                respawnCounter++;
                if (respawnCounter >= 60 * 1)
                {
                    alpha = 1;
                    Invisible = false;
                }
            }

            if (Invisible)
                return;

            if (_invulCounter > 0)
                _invulCounter--;

            var currentHeroState = Sandbox.Self.hero.currentState.name;
            // Through the argument order below, the hero's LEFT cast reaches the pointCastLeft
            // parameter of both Verify methods and its RIGHT cast reaches pointCastRight. Those
            // parameter names therefore match the hero's sides.
            var pointCastRight = Sandbox.Self.hero.PointCast(Facing.LEFT, this);
            var pointCastLeft = Sandbox.Self.hero.PointCast(Facing.RIGHT, this);
            var pressedRight = Controller.KeyDown(KeyAction.Command.RIGHT);
            var pressedLeft = Controller.KeyDown(KeyAction.Command.LEFT);
            var pressedUp = Controller.KeyDown(KeyAction.Command.UP);

            var isHeroPushingAnimation = currentHeroState == "pushing";
            var isHeroOnGround = Sandbox.Self.hero.OnGround;

            VerifyPushing(currentHeroState, pointCastLeft, pressedRight, pointCastRight ,pressedLeft,isHeroOnGround);
            VerifyEndPushing(isHeroPushingAnimation, isHeroOnGround, pressedLeft, pressedRight, pressedUp, pointCastRight, pointCastLeft);
            VerifySoundFx(isHeroPushingAnimation);

            // Clearing vertical speed while the box rests keeps gravity from building up.
            if(VerifyOnGround())
                Velocity.Y = 0;

            base.Update(gameTime);
        }

        public bool VerifyOnGround()
        {
            // The box counts as grounded only when it is not rising and either its down side
            // collided or a probe 2 pixels below its bottom hits something. The probes sit at the
            // left and right edges, 1 pixel in, and at Position.X.
            var condition = Velocity.Y >= 0 && (collided[Facing.DOWN] ||
                 Sandbox.Self.PointCast(new Point(collisionBounds.Left + 1, collisionBounds.Bottom + 2)) ||
                 Sandbox.Self.PointCast(new Point(collisionBounds.Right - 1, collisionBounds.Bottom + 2)) ||
                 Sandbox.Self.PointCast(new Point(Position.intX(), collisionBounds.Bottom + 2)));
            return condition;

        }

        private void VerifyPushing(string currentHeroState, bool pointCastRight, bool pressedRight, bool pointCastLeft, bool pressedLeft, bool isHeroOnGround)
        {
            // These are substring checks, so any hero state whose name contains hookshot, crossbow
            // or jump blocks starting or continuing a push.
            if (currentHeroState.Contains("hookshot") || currentHeroState.Contains("crossbow") || currentHeroState.Contains("jump"))
                return;

            if (pointCastRight && isHeroOnGround && pressedRight)
            {
                _pushCounter--;
                if (_pushCounter <= 0)
                {
                    _pushCounter = 0;
                    Position.X += 1.5f;
                    Sandbox.Self.hero.ChangeState("pushing", false);
                    _pushedDirection = Facing.RIGHT;
                }
                else
                {
                    _pushedDirection = Facing.RIGHT;
                    Sandbox.Self.hero.ChangeState("pushing", true);
                }
            }
            else if (pointCastLeft && isHeroOnGround && pressedLeft)
            {
                _pushCounter--;
                if (_pushCounter <= 0)
                {
                    _pushCounter = 0;
                    Position.X -= 1.5f;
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
        private void VerifyEndPushing(bool isHeroPushingAnimation, bool isHeroOnGround, bool pressedLeft, bool pressedRight, bool pressedUp, bool pointCastLeft, bool pointCastRight)
        {
            // ja esta na posicao default
            if (_pushCounter == 25) return;

            // If the hero left the pushing state for another reason, the push is reset without
            // forcing the idle animation over that state.
            if (isHeroPushingAnimation == false)
            {
                EndPushing(false);
                return;
            }
            if (isHeroOnGround == false)
            {
                EndPushing(false);
            }

            if (_pushedDirection == Facing.LEFT) // vendo se parou de empurrar pra esquerda
            {
                // parou de segurar o botao de empurrar
                if (!pressedLeft || pressedRight)
                {
                    EndPushing(true);
                }

                // parou de encostar na caixa continuamente por X frames
                if (pointCastLeft == false)
                {
                    // The post-increment compares the old value, so the push ends on the fourth
                    // consecutive update without contact (old values 0, 1, 2, 3). Any update with
                    // contact resets the count.
                    if (_countToCancelPush++ == 3)
                    {
                        EndPushing(true);
                    }
                }
                else _countToCancelPush = 0;
            }
            else if (_pushedDirection == Facing.RIGHT) // vendo se parou de empurrar pra direita
            {
                // parou de pressionar botao nessa direcao
                if (pressedRight == false || pressedLeft)
                {
                    EndPushing(true);
                }

                // parou de encostar na caixa continuamente por X frames
                if (pointCastRight == false)
                {
                    if (_countToCancelPush++ == 3)
                    {
                        EndPushing(true);
                    }
                }
                else _countToCancelPush = 0;
            }
        }

        /// <summary>
        /// This returns the push to rest, so VerifyEndPushing ignores it until the next push. With
        /// changeAnimation, the hero is also set to idle.
        /// </summary>
        private void EndPushing(bool changeAnimation)
        {
            _pushCounter = 25;
            _countToCancelPush = 0;
            if (changeAnimation)
                Sandbox.Self.hero.ChangeState("idle", false);
        }

        private void VerifySoundFx(bool isHeroPushingAnimation)
        {
            // The loop is audible only when the box is on screen, the hero is in the pushing state
            // and the counter is at 0, meaning the box is actually moving.
            if (onScreen && isHeroPushingAnimation && _pushCounter == 0)
            {
                _pushSound.setPaused(false);
            }
            else
            {
                _pushSound.setPaused(true);
            }
        }

        /// <summary>
        /// This box counts as 1, plus the full weight of each box whose downward cast touches it,
        /// plus 1 if the hero stands on it. For example, a box under another box that the hero
        /// stands on weighs 1 + (1 + 1) = 3.
        /// </summary>
        public int GetWeight()
        {
            int weight = 1;

            var boxes = Sandbox.Self.GetObjects<PushableBox>();

            foreach (var box in boxes)
            {
                if (box.PointCast(Facing.DOWN, this))
                {
                    weight += box.GetWeight();
                }
            }

            if (Sandbox.Self.hero.PointCast(Facing.DOWN, this))
                weight += 1;

            return weight;
        }

        /// <summary>
        /// The stack moves from the top down: boxes above move first, recursively, then the hero if
        /// standing on this box, then this box. Each level tests what rests on it before moving
        /// itself, so the downward casts see positions from before this call.
        /// </summary>
        public void MoveCollidingObjectsVertically(float movementDelta)
        {
            var boxes = Sandbox.Self.GetObjects<PushableBox>();

            foreach (var box in boxes)
            {
                if (box.PointCast(Facing.DOWN, this))
                {
                    box.MoveCollidingObjectsVertically(movementDelta);
                }
            }

            if (Sandbox.Self.hero.PointCast(Facing.DOWN, this))
                Sandbox.Self.hero.Position.Y += movementDelta;

            Position.Y += movementDelta;
        }

        public override void CalculateCollisionBounds()
        {
            this.isSolid = !Invisible;
            base.CalculateCollisionBounds();
        }

        public override void OnDestroy()
        {
            // A fresh invisible box with the same texture suffix is added at the start position
            // and appears after the 60-update delay in Update.
            var box = new PushableBox(_initialPosition, _textureName);
            box.Invisible = true;
            box.alpha = 0f;
            Sandbox.Self.AddObject(box);

            for (int i = 0; i < _particleTexturesSources.Count; i++)
            {
                Rectangle source = _particleTexturesSources[i];
                Vector2 pos = new Vector2();
                // Pieces start 8 pixels up and left of the box and step by a third of the texture
                // size, using integer division. With a 48x48 texture, piece 4 (column 1, row 1)
                // starts at Position + (8, 8).
                pos.X = -8f + Position.X + ((i % 3) * (texture.Width / 3));
                pos.Y = -8f + Position.Y + ((i / 3) * (texture.Height / 3));
                Particle p = new Particle(this.texture, pos);
                p.velocity = new Vector2(RNG.NextFloat(-1.5f, 1.5f), RNG.NextFloat(-2f, -1f));
                p.acceleration = new Vector2(0f, 0.1f);
                p.alphaDecay = 0.025f;
                p.alpha = 1f;
                p.rotation = RNG.NextFloat(-0.2f, 0.2f);
                p.origin = new Vector2(0.5f, 0.5f);
                p.ChangeSourceRect(source);
                Sandbox.Self.particleLayers[(int)(LayerNames.FRONT)].AddSimpleParticle(p);
            }

            SoundManager.PlaySceneSoundFX("Quebrando objeto", false);
            _pushSound.stop();
        }

        /// <summary>
        /// Unlike OnDestroy, this reuses the same object. The same shatter burst and sound play,
        /// then the box turns invisible, clears its damage and jumps back to its start for the
        /// 60-update delay.
        /// </summary>
        public void Respawn()
        {
            for (int i = 0; i < _particleTexturesSources.Count; i++)
            {
                Rectangle source = _particleTexturesSources[i];
                Vector2 pos = new Vector2();
                pos.X = -8f + Position.X + ((i % 3) * (texture.Width / 3));
                pos.Y = -8f + Position.Y + ((i / 3) * (texture.Height / 3));
                Particle p = new Particle(this.texture, pos);
                p.velocity = new Vector2(RNG.NextFloat(-1.5f, 1.5f), RNG.NextFloat(-2f, -1f));
                p.acceleration = new Vector2(0f, 0.1f);
                p.alphaDecay = 0.025f;
                p.alpha = 1f;
                p.rotation = RNG.NextFloat(-0.2f, 0.2f);
                p.origin = new Vector2(0.5f, 0.5f);
                p.ChangeSourceRect(source);
                Sandbox.Self.particleLayers[(int)(LayerNames.FRONT)].AddSimpleParticle(p);
            }

            Invisible = true;
            alpha = 0f;
            _damageTaken = 0;
            respawnCounter = 0;
            Position.X = _initialPosition.X;
            Position.Y = _initialPosition.Y;

            SoundManager.PlaySceneSoundFX("Quebrando objeto", false);
            _pushSound.stop();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // HitBySword sets _invulCounter to 20 and Update lowers it by 1 each update. The white
            // tint shows while the counter is above 12, the early part of the invulnerable time.
            if (_invulCounter > 12)
            {
                ShaderManager.tintEffect.Parameters["tintColor"].SetValue(Color.White.ToVector4());
                var t2d = HeroGame.Self.ExtraBatch.ApplyShader(this.texture, this.texture.Bounds, this.texture.Bounds, Color.White, ShaderManager.tintEffect, null);

                spriteBatch.Draw(t2d, new Vector2((int)this.Position.X + this.drawOffset.intX(), (int)this.Position.Y + this.drawOffset.intY()), sourceRectangle, Color.Multiply(color, this.alpha), this._rotation, Origin, this._scale, effect, depth);
            }
            else
                spriteBatch.Draw(this.texture, new Vector2((int)this.Position.X + this.drawOffset.intX(), (int)this.Position.Y + this.drawOffset.intY()), sourceRectangle, Color.Multiply(color, this.alpha), this._rotation, Origin, this._scale, effect, depth);
        }

        public void HitBySword()
        {
            // Hits during the 20-update invulnerable window are ignored. The fourth counted hit
            // takes _damageTaken to 4 and sends the box back to its start.
            if (_invulCounter > 0) return;

            _invulCounter = 20;
            _damageTaken += 1;
            if (_damageTaken > 3)
            {

                Respawn();
            }
        }
    }
}
