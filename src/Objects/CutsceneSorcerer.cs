/*
 * Runs a cutscene sorcerer as a state machine on the Enemy base, where each state name both
 * selects an update method and plays the animation of the same name. It starts in "caido". The
 * walk and strike states move it right by editing its position directly and switch state once it
 * passes targetX. It is killed when the teleport animation ends, and its height is pinned to
 * initialPosition.Y around every base update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OldSpriterImplementation.Monogame;
using MelneTia.Objects.Enemies;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;

namespace MelneTia.Objects
{
    class CutsceneSorcerer : Enemy
    {
        ShadedAnimator animation;
        public float targetX;
        int partCounter;

        public Vector2 _position;
        public Vector2 position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Vector2 initialPosition;

        private List<Effect> effectList = new List<Effect>();

        public CutsceneSorcerer(Vector2 pos)
            : base(null, null)
        {
            this.animation = new ShadedAnimator("Content/Enemies/bossSorcerer/feiticeiro.scml", "Enemies/bossSorcerer", 0);

            this.ApplyGravity = false;
            this.collidesWithSolid = false;

            this.AddState("morte", UpdateDeath);
            this.AddState("andando", UpdateWalk);
            this.AddState("andando_assustado", UpdateWalk);
            this.AddState("olhando assustado", UpdateIdle);
            this.AddState("ataque_fatal", UpdateFatalStrike);
            this.AddState("teleporte_sumindo", UpdateDisappear);
            this.AddState("caido", () => { });

            // When this animation ends, OnFinishTP hides the sprite and sets kill.
            animation.AddFinishCallback("teleporte_sumindo", OnFinishTP);


            this.ChangeState("caido");


            this.spriteLayer = 2;


            this.initialPosition = pos;

            NoDrop = true;
        }


        private void UpdateDeath()
        {
            // Holds the animation at the 7500 time mark on every update, freezing that pose.
            this.animation.Time = 7500;
            this.ApplyGravity = false;

            if (OnGround)
                Velocity.Y = 0;
        }

        private void UpdateWalk()
        {
            this.Velocity.Y = 0;
            this.Velocity.X = 0;
            // Velocity is zeroed, so motion comes only from this step. From X 100 with targetX
            // 110, the ninth update reaches 111.25 and switches state, because 110 is not greater
            // than 110.
            this._position.X += 1.25f;


            if (this.position.X > this.targetX)
            {
                this.ChangeState("olhando assustado");
            }
        }

        private void UpdateIdle()
        {
            this.Velocity.X = 0;
        }

        private void UpdateFatalStrike()
        {
            // Nothing happens until the animation passes 1150. From then on, each update clamps it
            // there, holding that frame while the sorcerer slides 5 units right, with a fading
            // particle every fourth update.
            if (this.animation.Time > 1150)
            {
                this.animation.Time = 1150;

                this.partCounter++;

                if (this.partCounter == 4)
                {
                    this.partCounter = 0;
                    Scenes.Sandbox.Self.particleLayers[1].AddSimpleParticle(new Particle(Loader.LoadTexture("Enemies/bossSorcerer/ataque_10", Loader.ContentGroup.LEVEL), this.position) { alphaDecay = 0.1f });
                }

                // Hits the hero only while they are alive and their bounds contain the point 40
                // units right of the sorcerer.
                if (Scenes.Sandbox.Self.hero.currentHP > 0 && Scenes.Sandbox.Self.hero.collisionBounds.Contains(new Point(this.position.intX() + 40, this.position.intY())))
                {
                    Scenes.Sandbox.Self.hero.Hurt(20000, this.collisionBounds, false, true);
                }

                this._position.X += 5;

                if (this.position.X > this.targetX)
                {
                    this.ChangeState("teleporte_sumindo");
                }
            }
        }

        private void UpdateDisappear()
        {
            this.Velocity = Vector2.Zero;
        }

        private void OnFinishTP()
        {
            this.animation.Alpha = 0;

            this.kill = true;
        }

        public void ChangeStateNaMarra(string state)
        {
            this.ChangeState(state);
        }

        public override void ChangeState(string state, bool changeAnimation = true)
        {
            // The same string picks the update method and, when changeAnimation is true, the
            // animation to play.
            currentState = states[state];
            if (changeAnimation)
                this.animation.Play(state);
            stateChanged = true;
        }

        public override void Update(GameTime gameTime)
        {
            this.Velocity.Y = 0;

            // Y is reset before and after base.Update, so any vertical change made during it is
            // undone.
            this._position.Y = this.initialPosition.Y;
            base.Update(gameTime);
            this._position.Y = this.initialPosition.Y;
        }

        public override void CalculateCollisionBounds()
        {
            // CharLocation is set first so the rectangle is read at the current position.
            this.animation.CharLocation = this.position;

            var bounds = animation.GetRectangle("collision_bounds");

            if (bounds.HasValue)
            {
                var bd = bounds.Value;
                // Raises the top by 48 and grows the height by 48, keeping the bottom edge: top
                // 100 with height 50 becomes top 52 with height 98, still ending at 150. With no
                // rectangle, the old bounds stay.
                this.collisionBounds = new Rectangle(bd.Left, bd.Top - 48, bd.Width, bd.Height + 48);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            this.animation.CharLocation = this.position;

            // The list is reused every frame, so it is cleared before the tint effect is added
            // back while tintTimer runs.
            this.effectList.Clear();

            if (this.tintTimer > 0)
            {
                ShaderManager.tintEffect.Parameters["tintColor"].SetValue(Color.White.ToVector4());

                this.effectList.Add(ShaderManager.tintEffect);
            }

            this.animation.Draw(this.effectList, (float)HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds, spriteBatch);
        }
    }
}
