/*
 * Plays a one-shot smoke puff as two mirrored copies of one animation that slide apart from a
 * shared center and fade. Update widens the gap while slowing down and lowering alpha. Draw places
 * the two copies on either side of Position. The object kills itself when the animation ends or
 * alpha reaches zero.
 */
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

namespace MelneTia.Objects
{
    class ImpactSmoke : Object2D
    {
        Animation _anim;
        float _acelerationVeloty;
        float _separation;

        public ImpactSmoke(Vector2 position, int separationSize) : base(null)
        {
            _anim = new Animation(Loader.LoadTexture("Enemies/DLC_MINIBOSS/salaarmadilha/smoke_61x12", Loader.ContentGroup.LEVEL));
            _anim.AddAnimationC("default2", 61, 12, 8, 6, Animation.LoopType.LoopOnce, 0, 0, 0, 0, () => { kill = true; });
            _anim.SetAnimation("default2", false);

            Position = position;
            Position.Y -= 5;

            spriteLayer = 4;

            var bounds = Sandbox.Self.camera.GetCameraBounds();

            this.collidesWithSolid = false;
            this.ignoresCollision = true;
            bounds.Inflate(80, 40);

            _acelerationVeloty = 2;
            _separation = separationSize;
            _anim.alpha = 1.5f;
        }

        public override void Update(GameTime gameTime)
        {
            // Speed starts at 2 and keeps 93% each update, so the gap grows by at most about 2 /
            // 0.07 ≈ 28.6 pixels. Alpha falls from 1.5 by 0.05 per update and reaches zero after
            // 30 updates.
            _separation += _acelerationVeloty;
            _acelerationVeloty = MathHelper.Lerp(_acelerationVeloty, 0, 0.07f);
            _anim.alpha = _anim.alpha.StepTowards(-1, 0.05f);

            if (_anim.alpha <= 0)
                kill = true;

            base.Update(gameTime);
            _anim.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // With a gap of 20, the flipped copy is centered 10 pixels left of Position and the
            // unflipped copy 10 pixels right.
            _anim.flip = SpriteEffects.FlipHorizontally;
            _anim.DrawCentered(spriteBatch, Position - new Vector2(_separation / 2, 0));

            _anim.flip = SpriteEffects.None;
            _anim.DrawCentered(spriteBatch, Position + new Vector2(_separation / 2, 0));
        }
    }
}
