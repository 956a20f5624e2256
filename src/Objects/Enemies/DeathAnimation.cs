/*
 * Plays a one-shot explosion clip at a given position and removes itself when the clip finishes,
 * with the finish callback setting kill. It takes no part in collision. It plays the explosion
 * sound only when soundless is false and the position lies within the camera bounds widened by 80
 * on each side and 40 above and below.
 */
using System;
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Enemies
{
    class DeathAnimation : Object2D {
        Animation anim;

        public DeathAnimation(Vector2 position, float scale = 1f, bool soundless = false) : base(null) {
            anim = new Animation(Loader.LoadTexture("Enemies/death_anim", Loader.ContentGroup.LEVEL));
            anim.AddAnimationC("default2", 120, 120, 7, 3, Animation.LoopType.LoopOnce, onFinishAnimation: () => this.kill = true);
            anim.SetAnimation("default2");
            Position = position;
            anim.Scales = scale;
            spriteLayer = 4;
            var rect = Sandbox.Self.camera.GetCameraBounds();
            rect.Inflate(80, 40);
            collidesWithSolid = false;
            ignoresCollision = true;

            // The explosion sound is created only when it is about to play.
            if (!soundless && rect.Contains(position.ToPoint())) {
                SoundManager.CreateSound("DeathExplosion", @"Content/Sound/All/death_explosion.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.PlaySceneSoundFX("DeathExplosion", false).setVolume(.55f);
            }
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);
            anim.Update();
        }

        public override void Draw(SpriteBatch spriteBatch) {
            anim.DrawCentered(spriteBatch, Position);
        }
    }
}
