/*
 * Loads a Spriter animation for this enemy, places it at the given position and starts it in
 * "idle". The idle state is the only one registered, and its handler does nothing each frame. All
 * visible behaviour comes from the animator being stepped in Draw.
 */
using MelneTia.Engine.Core;
using MelneTia.Engine.Utils;
using MelneTia.Objects.Enemies;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using OldSpriterImplementation.Monogame;

namespace MelneTia.Objects
{
    class BossAranha : Enemy
    {
        MonogameSpriterAnimator animator;

        /// <summary>
        /// Enemy gets no texture and no animation, because this class draws through its own Spriter
        /// animator instead.
        /// </summary>
        public BossAranha(Vector2 position) : base(null, null)
        {
            animator = new MonogameSpriterAnimator("Content/Enemies/bossAranha/aranha.scml", "Enemies/bossAranha");
            animator.Play("idle");
            // The animator's location is set once here, and nothing in this class moves it
            // afterwards.
            animator.CharLocation = position;
            AddState("idle", UpdateIdle);
            ChangeState("idle");
        }

        public override void Update(GameTime gameTime)
        {

            base.Update(gameTime);
        }

        public void UpdateIdle()
        {

        }

        public override void CalculateCollisionBounds()
        {
           
        }

        /// <summary>
        /// Replaces the current state handler and raises the change flag, ignoring changeAnimation,
        /// because the animator's clip is never switched here.
        /// </summary>
        public override void ChangeState(string state, bool changeAnimation = true)
        {
            currentState = states[state];
            stateChanged = true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The animator is advanced by the frame's elapsed milliseconds and given the sprite
            // batch, so the animation only progresses while Draw is being called.
            animator.Step(HeroGame.GameTime.ElapsedGameTime.Milliseconds, spriteBatch);
        }
    }
}
