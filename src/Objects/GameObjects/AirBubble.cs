/*
 * Spawns a bubble that rises 0.4 pixels per frame, sways sideways and refills a touching Hero's
 * air. The bubble is marked spent when any of three things happen: it is fully grown and the scene
 * point cast at its top-centre succeeds, it touches a tile after growing, or it reaches a living
 * Hero. A spent bubble loses 0.1 alpha per frame and then sets kill. Collision bounds are only set
 * after the grow animation finishes, so a bubble that is still growing has no bounds.
 */
using MelneTia.Core;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.GameObjects
{
    class AirBubble : Object2D
    {
        Animation anim;
        /// <summary>
        /// Once true, the bubble fades out, and it can no longer refill a Hero during the fade.
        /// </summary>
        bool ded = false;
        Vector2 initPos;
        float count;

        public AirBubble(Vector2 initialPosition)
            : base(null)
        {
            // The adjusted spawn point becomes the centre that the sideways sway swings around.
            initialPosition.X -= 4;

            initPos = initialPosition;

            Position = initialPosition;

            anim = new Animation(Loader.LoadTexture("Objects/air_Bubble", Loader.ContentGroup.LEVEL));
            anim.AddAnimationC("grow", 54, 54, 12, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            anim.SetAnimation("grow", false);

            isSolid = false;
            collidesWithSolid = false;

            SoundManager.CreateSound("Heroi respirando bolha", "Content/Sound/heroi/Heroi respirando bolha.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {
            anim.Update();
            base.Update(gameTime);

            if (ded)
            {
                anim.alpha -= 0.1f;
                if (anim.alpha < 0)
                    kill = true;
            }

            // Sway phase. At 0.015 per frame, one full cycle of 2π takes about 419 frames.
            count += .015f;
            // X swings up to 16 pixels either side of initPos.X.
            Position.X = initPos.X + (float)(Math.Sin(count) * 16);
            Position.Y -= .4f;

            // The Empty check keeps the pop test off until CalculateCollisionBounds has filled in
            // real bounds.
            if (anim.currentAnimation.isFinished && Sandbox.Self.PointCast(new Point(collisionBounds.Center.X, collisionBounds.Top)) && collisionBounds != Rectangle.Empty)
                ded = true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            anim.DrawCentered(spriteBatch, Position);
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);

            if (otherObject is Hero && !ded)
            {
                Hero h = otherObject as Hero;
                if (h.currentHP > 0)
                {
                    Engine.Music.ScriptedEvents.JustGotAirEvent.GotAir();
                    // getAir works as a cooldown. The breathing state is entered only when air is
                    // below maximum and getAir is 0, and it is then set to 60. The refill and the
                    // sound happen on every contact with a live Hero, whatever getAir is.
                    if (h.CurrentAir < h.MaxAir && h.getAir == 0)
                    {
                        h.ChangeState("respirando", false);
                        h.getAir = 60;
                    }
                    h.CurrentAir = (otherObject as Hero).MaxAir;
                    SoundManager.PlaySceneSoundFX("Heroi respirando bolha", false).setVolume(0.4f);
                    ded = true;
                }
            }
        }

        public override void OnCollide(Engine.Tilemap.Tile tile)
        {
            if (anim.currentAnimation.isFinished)
                ded = true;

            base.OnCollide(tile);
        }

        public override void CalculateCollisionBounds()
        {
            // Until the grow animation finishes, collisionBounds stays unchanged, so an ungrown
            // bubble never takes part in the contacts or pops above.
            if (anim.currentAnimation.isFinished)
                collisionBounds = new Rectangle(Position.intX() - 13, Position.intY() - 4, 26, 26);
        }
    }
}
