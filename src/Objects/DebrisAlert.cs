/*
 * A warning sign that plays its seven-frame alert once at a given position. When the animation
 * ends, its callback drops a randomly chosen rubble sprite from the scorpion boss set at the same
 * X and a fixed Y of 172, then removes the sign. The sign neither collides nor is stopped by
 * solids.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Objects
{
    class DebrisAlert : Object2D
    {
        //--Fields--
        Animation anim;
        //--Constructors--
        public DebrisAlert(Vector2 position, float scale = 1) : base(null)
        {
            anim = new Animation(Loader.LoadTexture("Objects/alerta-Sheet", Loader.ContentGroup.LEVEL));
            anim.AddAnimationC("default2", 25, 23, 7, 6, Animation.LoopType.LoopOnce, 0, 0, 0, 0, () => InstanciateDerbis());
            anim.SetAnimation("default2", false);
            Position = position;
            anim.Scales = scale;
            spriteLayer = 4;
            Rectangle cameraPlusBounds = Scenes.Sandbox.Self.camera.GetCameraBounds();
            collidesWithSolid = false;
            ignoresCollision = true;
            
            cameraPlusBounds.Inflate(80,40);
        }

        private void InstanciateDerbis()
        {           
            Vector2 debrisPosition = new Vector2(Position.X, 172);
            Scenes.Sandbox.Self.AddObject(new ScorpionDebris(Loader.LoadTexture("Enemies/bossScorpion/rubble" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL)) { Position = debrisPosition });
            kill = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The animation is advanced every Update, and its end is what triggers
            // InstanciateDerbis.
            anim.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            anim.DrawCentered(spriteBatch, Position);
        }
    }
}
