/*
 * Runs a hookshot projectile as a four-state machine that Update drives, taking the owner's
 * current position each call. In INDIO the tip flies out. Passing MaxRange switches to VINDIO,
 * which reels the tip back. Hooking an object switches to PUXANDIO, which drags the object toward
 * the owner. Touching solid tiles or an enabled HookshotTarget switches to LEVANDIO, which pulls
 * the hero toward the tip. Each of the last three states sets Kill when it finishes, and Draw
 * stretches the chain texture from the anchor to the tip.
 */
using MelneTia.Core;
using MelneTia.Engine.Utils;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects
{
    class Hookshot
    {
        Texture2D _texture;
        /// <summary>
        /// _initialPosition is the anchor (owner position plus offset), _hookPosition is the tip,
        /// and _lastPosition is the tip from the previous flight step.
        /// </summary>
        Vector2 _initialPosition;
        Vector2 _hookPosition;
        Vector2 _lastPosition;
        Vector2 _direction;
        Vector2 _offset;
        Line _line;
        float _velocity;
        bool _objectHadGravity;
        /// <summary>
        /// MaxRange is measured in UpdateIndio from the owner position passed in, without the
        /// offset.
        /// </summary>
        public static readonly float MaxRange = 200;
        public bool Kill = false;
        /// <summary>
        /// levandioCounter limits a hero pull to 60 updates.
        /// </summary>
        int levandioCounter = 0;

        enum HookshotState {INDIO, VINDIO, PUXANDIO, LEVANDIO};

        HookshotState state = HookshotState.INDIO;

        Object2D hookable = null;

        public Hookshot(Vector2 direction, float velocity, Vector2 initialPosition, Vector2 offset)
        {
            _direction = direction;
            _velocity = velocity;
            _offset = offset;
            _initialPosition = initialPosition + offset;
            _hookPosition = _lastPosition = initialPosition + offset;
            _texture = global::SkinManager.GetCurrentSkin().HookchainTexture;
            SoundManager.PlaySceneSoundFX("LDH_HOOK_GO", false).setVolume(0.52f);
        }

        public void Update(Vector2 initialPosition)
        {
            
            switch (state)
            {
                case HookshotState.INDIO:
                    UpdateIndio(initialPosition);
                    break;
                case HookshotState.VINDIO:
                    UpdateVindio(initialPosition);
                    break;
                case HookshotState.PUXANDIO:
                    UpdatePuxandio(initialPosition);
                    break;
                case HookshotState.LEVANDIO:
                    UpdateLevandio();
                    break;
                default:
                    return;
            }
        }

        bool backSoundPlayed = false;

        public void UpdateIndio(Vector2 initialPosition)
        {
            _lastPosition = _hookPosition;
            _initialPosition = initialPosition + _offset;
            _hookPosition += _direction * _velocity;

            // The state switches to VINDIO here, but the rest of the method still runs this frame,
            // so a hit found below overrides the return.
            if (Math.Abs(Vector2.Distance(initialPosition, _hookPosition)) > MaxRange)
            {
                state = HookshotState.VINDIO;
            }

            IEnumerable<Object2D> objs = Sandbox.Self.InterceptingObjects<Object2D>(new Point(_hookPosition.intX(), _hookPosition.intY()));
            foreach (Object2D o in objs)
            {
                // If several hookable objects lie under the tip, the last one enumerated is kept.
                // Its gravity setting is saved and gravity is switched off so it does not fall
                // while it is dragged.
                if (o.isHookable)
                {
                    hookable = o;
                    if (hookable is DynamicObject)
                    {
                        _objectHadGravity = (hookable as DynamicObject).ApplyGravity;
                        (hookable as DynamicObject).ApplyGravity = false;
                    }
                }
            }

            // A hooked object takes precedence over any solid check this frame.
            if (hookable != null)
            {
                OnCollideHookable();
                return;
            }

            // Points along the segment from the previous tip to the current tip are tested in
            // order, so contact anywhere along this frame's travel is caught, not just at the end
            // point.
            _line = new Line(((int)_lastPosition.intX()), (int)_lastPosition.intY(), (int)_hookPosition.intX(), (int)_hookPosition.intY());
            foreach (Point p in _line.points)
            {
                if (Sandbox.Self.PointCast(p))
                {

                    OnCollideSolid();
                    // The tip snaps to the first solid point, and the break ends the scan along
                    // the line.
                    _hookPosition = new Vector2(p.X, p.Y);

                    
                    break;
                }

                foreach(var tg in Sandbox.Self.GetObjects<HookshotTarget>())
                {
                    if(tg.Enabled() && tg.collisionBounds.Contains(p))
                    {
                        OnCollideSolid();
                        _hookPosition = new Vector2(p.X, p.Y);
                        // This break leaves only the target loop; the scan over line points goes
                        // on.
                        break;
                    }
                }

                
            }
        }

        public void UpdateVindio(Vector2 initialPosition)
        {

            if (!backSoundPlayed)
            {
                backSoundPlayed = true;
            }

            _initialPosition = initialPosition = initialPosition + _offset;
            // The direction is recomputed toward the anchor every frame and normalized, so the
            // return speed is velocity wherever the owner moves.
            _direction = initialPosition - _hookPosition;
            _direction.Normalize();
            _hookPosition += _direction * _velocity;

            // The hookshot ends once the tip is within one step of the anchor; with velocity 8,
            // that is closer than 8 px.
            if (Math.Abs(Vector2.Distance(_hookPosition, initialPosition)) < _velocity)
                Kill = true;

        }

        public void UpdatePuxandio(Vector2 initialPosition)
        {
           
            if(!backSoundPlayed)
            {
                backSoundPlayed = true;
            }

            _initialPosition = initialPosition = initialPosition + _offset;
            _direction = initialPosition - _hookPosition;
            _direction.Normalize();
            // The tip and the hooked object move by the same vector, so they stay together.
            _hookPosition += _direction * _velocity * 1.0f;
            if (hookable != null)
                hookable.Position += _direction * _velocity * 1.0f;

            // Dragging ends within 1.5 object widths of the anchor; for a 16 px wide object that
            // is 24 px. A SalaArmadilhaHeadCrystal is then launched at half speed with knockback
            // enabled, and an ICollectable is collected.
            if (Math.Abs(Vector2.Distance(_hookPosition, initialPosition)) < hookable.collisionBounds.Width * 1.5f)
            {
                Kill = true;
                if (_objectHadGravity)
                {
                    (hookable as DynamicObject).ApplyGravity = _objectHadGravity;
                }

                if(hookable != null && hookable is SalaArmadilhaHeadCrystal)
                {
                    SalaArmadilhaHeadCrystal obj = (hookable as SalaArmadilhaHeadCrystal);
                    obj.Velocity = _direction * (_velocity / 2.0f);
                    obj.CanBeKnockedBack = true;
                    
                }else if(hookable != null && hookable is ICollectable)
                {
                    ICollectable obj = (hookable as ICollectable);
                    obj.Collect();
                }

            }
        }

        public void UpdateLevandio()
        {
           
            if (!backSoundPlayed)
            {
                backSoundPlayed = true;
            }

            Hero hero = Sandbox.Self.hero;
            _direction = _hookPosition - hero.Position;

            levandioCounter++;

            // This check comes before Normalize, so a zero-length direction is never normalized.
            // Hitting the 60-update limit also ends the pull.
            if (_hookPosition == hero.Position || levandioCounter >= 60)
            {
                Kill = true;
                return;
            }

            _direction.Normalize();
            // The hero's velocity is reset every frame toward the tip; with velocity 9 the hero
            // moves 6 per frame.
            hero.Velocity = _direction * _velocity / 1.5f;
          
            _initialPosition = hero.Position + _offset;

            if (Math.Abs(Vector2.Distance(_hookPosition, _initialPosition)) < _velocity * 1.5f)
            {
                Kill = true;
                // Removing any downward part of the final push keeps the release from driving the
                // hero into the ground.
                if (_direction.Y > 0)
                {
                    _direction.Y = 0;
                }
                hero.Velocity = _direction * _velocity / 1.5f;

                if (!hero.OnGround)
                {
                    // Releasing in mid-air puts the hero in the jump state and clears a buffered
                    // jump, so that jump is not triggered again.
                    hero.ChangeState("jump", false);
                    Controller.ClearCommandBuffer(KeyAction.Command.JUMP);
                }
            }
        }

        void OnCollideSolid()
        {
            state = HookshotState.LEVANDIO;
            Sandbox.Self.hero.SetHookshotCooldown(30);

            Sandbox.Self.hero.hookshotCollidedSolid();
        }

        void OnCollideHookable()
        {
            state = HookshotState.PUXANDIO;
        }

        public  void Draw(SpriteBatch spriteBatch)
        {

            Vector2 dir = (_hookPosition - this._initialPosition);
            dir.Normalize();
            float ang = (float)Math.Atan2(dir.Y, dir.X);
            int size = (int)Math.Abs(Vector2.Distance(_hookPosition, _initialPosition));
            // The source rectangle takes the rightmost size pixels of the chain texture, so the
            // visible chain length equals the anchor-to-tip distance.
            Rectangle source = new Rectangle(_texture.Width - size, 0, size, _texture.Height);

            spriteBatch.Draw(_texture, _initialPosition, source, Color.White, ang, new Vector2(-5, 8), 1.0f, dir.X >= 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0.0f);
         
            if (HeroGame.DrawDebug)
            {
                LineBatch.DrawLine(spriteBatch, Color.Blue, this._initialPosition, this._hookPosition);

                if (_line != null)
                {
                    LineBatch.DrawLine(spriteBatch, Color.Red, new Vector2(_line.points.First().X, _line.points.First().Y),
                        new Vector2(_line.points.Last().X, _line.points.Last().Y));
                }
            }
        }

        /// <summary>
        /// Reports whether the hero has a collision flag set on any side the direction points
        /// toward. A zero direction returns true.
        /// </summary>
        public bool CollidingRelevant()
        {
            Hero hero = Sandbox.Self.hero;
            List<Object2D.Facing> dirs = new List<Object2D.Facing>();
            if(_direction.X > 0)
            {
                dirs.Add(Object2D.Facing.RIGHT);
            }

            if (_direction.X < 0)
            {
                dirs.Add(Object2D.Facing.LEFT);
            }

            if (_direction.Y > 0)
            {
                dirs.Add(Object2D.Facing.DOWN);
            }

            if (_direction.Y < 0)
            {
                dirs.Add(Object2D.Facing.UP);
            }

            if(dirs.Count == 0)
            {
                return true;
            }

            bool collided = false;
            foreach(Object2D.Facing f in dirs) {

                collided = collided || hero.collided[f];
            }

            return collided;
        }
    }
}
