/*
 * Fire burst that plays its sheet once while pinned 9 to the side of the hero chosen by his flip,
 * and is removed after about 50 updates. Its offset field is static and shared by all instances.
 */
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Particles
{
    public class FireFinishParticle : AnimatedParticle
    {
        private Hero hero;
        private static Vector2 offsetEspada = new Vector2(-9, -6);
        private float counter;

        public FireFinishParticle()
            : base(Loader.LoadTexture("Particles/fireFinish"), Sandbox.Self.hero.Position, 6, 4, loopType: Core.Animation.LoopType.LoopOnce)
        {
            hero = Sandbox.Self.hero;
            counter = 0;
            scale = 1f;
            position += hero.Position + offsetEspada;
        }

        public override void Update()
        {
            counter += .02f;

            if (hero.animation.flip == SpriteEffects.FlipHorizontally)
                offsetEspada.X = 9;
            else
                offsetEspada.X = -9;

            // The position is recomputed from the hero every update, so the constructor's starting
            // position lasts only until the first Update.
            position = hero.Position + offsetEspada;

            base.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        public override bool IsKill()
        {
            return counter >= 1;
        }
    }
}
