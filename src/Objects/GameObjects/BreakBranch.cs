/*
 * A branch platform that cracks when the hero lands on it, falls away and later returns. OnCollide
 * starts the break, and Update then runs three phases in order: a shaking countdown, a falling
 * fade and a spawning delay before the branch is solid again. Respawn resets the same object to
 * its stored start. OnDestroy adds a new branch that is already in the spawning phase.
 */
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.Events;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace MelneTia.Objects.GameObjects
{
    class BreakBranch : Object2D
    {
        private int _type;
        private bool _flip;

        private bool isBreaking;
        private bool broken;
        private bool spawning;

        private int breakCounter;
        private int respawnCounter;

        private Vector2 _initialPosition;
        private float _initialRotation;

        private int _blinkTime;

        private Vector2 _posOffset;

        private bool _stone;
        /// <summary>
        /// Position is shifted by (±2, -10) from the given point before it is stored as the start.
        /// For wooden branches the frame row is 64 * type, plus 32 when facing right, so type 1
        /// facing right reads the 128x32 frame at y = 96.
        /// </summary>
        public BreakBranch(int type, bool facingLeft, Vector2 position, bool stone) : base(Loader.LoadTexture(stone ? "Levels/10/Objects/break_branch" : "Levels/2/Objects/break_branch", Loader.ContentGroup.LEVEL))
        {
            _stone = stone;
            _type = type;
            _flip = facingLeft;
            Position = position + new Vector2(facingLeft ? 2 : -2, -10);
            if(!stone)
            sourceRectangle = new Rectangle(0, 64 * type + (_flip ? 0 : 32), 128, 32);
            isSolid = true;
            isSemiSolid = true;
            lowPriority = true;
            _initialPosition = Position;
            _initialRotation = Rotation;
            isHookable = false;
            collidesWithSolid = false;
            // This pivot is used both as the draw origin and as an added offset. The unrotated
            // sprite therefore sits at Position, and rotation turns it about the middle of its
            // left edge, or of its right edge (x = 128) when flipped.
            _posOffset = _flip ? new Vector2(128, 16) : new Vector2(0, 16);

            this.ignoreCollisionWith.Add(typeof(KillArea));
            this.ignoreCollisionWith.Add(typeof(KillTrigger));

            SoundManager.CreateSound("Quebra galho", "Content/Sound/Level 2/Quebra galho.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {
            if (_blinkTime > 0)
                _blinkTime--;
            if (spawning)
            {
                respawnCounter++;
                // The counter rises before the test, so the branch turns solid again on the 91st
                // spawning update and then blinks white for 12 updates.
                if (respawnCounter > 60 * 1.5f)
                {
                    isSolid = true;
                    isSemiSolid = true;
                    ignoresCollision = false;
                    _blinkTime = 12;
                    spawning = false;
                    alpha = 1;
                }
            }

            if (isBreaking && !broken)
            {
                breakCounter++;

                // The branch jitters vertically only while breakCounter is 11 to 49, and it gives
                // way when the counter reaches 61.
                if (breakCounter > 10 && breakCounter < 60 -10)
                {
                    drawOffset.Y = RNG.NextInt(-1,1);
                }

                if (breakCounter > 60)
                {
                    SoundManager.PlaySceneSoundFX("Quebra galho", false).setVolume(1f);
                    broken = true;
                    Rotation = 5;
                    isSolid = false;
                    isSemiSolid = false;
                    collidesWithSolid = false;
                }
            }

            if(broken)
            {
                Position.Y += 2;
                Rotation += 0.5f;
                // Rotation is in degrees and is converted in Draw. Alpha drops 0.015 per update
                // from full, so for about 67 updates the branch sinks 2 pixels and turns half a
                // degree each update before Respawn runs.
                alpha -= 0.015f;
                if(alpha <= 0)
                {
                    Respawn();
                }
            }

            base.Update(gameTime);
        }

        private void Respawn()
        {
            alpha = 0f;
            isBreaking = false;
            broken = false;
            spawning = true;

            isSolid = false;
            isSemiSolid = false;

            respawnCounter = 0;
            breakCounter = 0;
            drawOffset = Vector2.Zero;
            Position.X = _initialPosition.X;
            Position.Y = _initialPosition.Y;
            Rotation = _initialRotation;
        }

        public override void OnDestroy()
        {
            // The replacement keeps this branch's type, facing and material. It starts invisible
            // and non-solid in the spawning phase, so it becomes solid only after the spawning
            // delay.
            var b = new BreakBranch(_type, _flip, _initialPosition, _stone);
            b.spawning = true;
            b.isSolid = false;
            b.isSemiSolid = false;
            b.alpha = 0f;
            Sandbox.Self.AddObject(b);
            base.OnDestroy();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            var r = MathHelper.ToRadians(_flip ? -this.Rotation : this.Rotation);
            if (this._blinkTime > 0)
            {
                ShaderManager.tintEffect.Parameters["tintColor"].SetValue(Color.White.ToVector4());
                // The white-tinted copy of the current frame is drawn whole, with a null source
                // rectangle, in place of the normal frame.
                var t2d = HeroGame.Self.ExtraBatch.ApplyShader(this.texture, this.sourceRectangle, this.sourceRectangle, Color.White, ShaderManager.tintEffect, null);

                spriteBatch.Draw(t2d, Position + _posOffset + drawOffset, null, Color.White * alpha, r, _posOffset, 1, 0, 0);
            }
            else
                spriteBatch.Draw(this.texture, Position + _posOffset + drawOffset, sourceRectangle, Color.White * alpha, r, _posOffset, 1, 0, 0);
        }

        public override void CalculateCollisionBounds()
        {
            // The 120x16 walkable area starts 10 pixels below Position and does not follow the
            // rotation.
            this.collisionBounds = new Rectangle(Position.intX(), Position.intY() + 10, 120, 16);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Only a Hero whose collided[Facing.DOWN] flag is set starts a break. It happens once
            // until Respawn clears isBreaking.
            if (isBreaking == false && otherObject.collided[Facing.DOWN] && otherObject is Hero)
            {
                isBreaking = true;
                SoundManager.PlaySceneSoundFX("Quebra galho", false).setVolume(0.5f);
                for (int i = 0; i < 15; i++)
                {
                    Particle p = new Particle(LineBatch._empty_texture, new Vector2(_flip ? collisionBounds.Right : collisionBounds.Left, collisionBounds.Center.Y));
                    p.velocity = new Vector2(RNG.NextFloat(-0.4f, 0.4f), RNG.NextFloat(-0.4f, 0.2f));
                    p.alpha = 1f;
                    p.alphaDecay = 0.02f;
                    p.acceleration.Y = 0.01f;
                    p.acceleration.X = -(p.velocity.X / 50f);
                    p.color = Color.SandyBrown;
                    Sandbox.Self.particleLayers[(int)(LayerNames.FRONT)].AddSimpleParticle(p);
                }
            }

            base.OnCollide(otherObject);
        }
    }
}
