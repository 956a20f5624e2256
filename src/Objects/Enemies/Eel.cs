/*
 * Patrols a rectangle of water and shocks the area around it when the hero comes close, glowing
 * while it does. States cycle through swim, prepAttack, attack and return. Swim and attack advance
 * by counters, while prepAttack and return hand off through callbacks attached to their
 * animations. A point light follows the eel, and its intensity eases toward full during attack and
 * back to zero otherwise.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Enemies
{
    class Eel : Enemy, ILightSource
    {
        int attackCounter;
        /// <summary>
        /// Cooldown set to 120 when an attack starts and counted down only while swimming, so after
        /// returning the eel swims 120 frames before it can strike again.
        /// </summary>
        int attackDelay;

        Rectangle swimArea;

        bool left;
        float intensity;
        Penumbra.PointLight light = new Penumbra.PointLight();
        public Eel (Rectangle swimArea) : base(null, new Animation(Loader.LoadTexture("Enemies/eel", Loader.ContentGroup.LEVEL)))
        {
            this.swimArea = swimArea;
            // Shifts the eel 43 pixels down from the position the base constructor set.
            Position += new Vector2(0, 43);

            // Frame order for the wind-up, with frame 3 repeated as holds.
            int[] prep = { 0, 1, 2, 3, 3, 4, 5, 6, 3, 3, 10, 11, 12 };
            animation.AddAnimationC("swim", 90, 86, 6, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("prepAttack", 90, 86, prep, 6, Animation.LoopType.FixedLastFrame, 0, 86, 0, 0, () => { ChangeState("attack"); });
            animation.AddAnimationC("attack", 90, 86, 3, 5, Animation.LoopType.InfiniteLoop, 1170, 86);
            animation.AddAnimationC("return", 90, 86, 1, 6, Animation.LoopType.FixedLastFrame, 1440, 86, 0, 0, () => { ChangeState("swim"); });

            AddState("swim", UpdateSwim);
            AddState("prepAttack", () => { Velocity = Vector2.Zero; });
            AddState("attack", UpdateAttack);
            AddState("return", () => { Velocity = Vector2.Zero; });
            ChangeState("swim");

            SoundManager.CreateSound("Peixe eletrico", "Content/Sound/Level 3/Peixe eletrico.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            // A WaterArea it overlaps produces no collision response.
            ignoreCollisionWith.Add(typeof(MelneTia.Objects.GameObjects.WaterArea));

            ApplyGravity = false;
            collidesWithSolid = true;
        }

        public override void Update(GameTime gameTime)
        {
            // The light is updated before base.Update, so it uses the bounds and intensity from
            // the previous frame.
            UpdateLight();
            base.Update(gameTime);
        }

        protected override void CustomUpdate()
        {
            // Closes 7% of the remaining gap per frame: from 0, intensity is about 0.07 after one
            // attack frame and about 0.52 after ten.
            intensity = MathHelper.Lerp(intensity, currentState.name == "attack" ? 1 : 0, 0.07f);
            base.CustomUpdate();
        }

        void UpdateSwim()
        {
            // Turns around when the bounds pass an edge of swimArea; the flag flips, but this
            // frame still moves one pixel the old way.
            if (left)
            {
                if (collisionBounds.Left < swimArea.Left)
                    left = false;
                Velocity = new Vector2(-1, 0);
                animation.flip = SpriteEffects.None;
            }
            else
            {
                if (collisionBounds.Right > swimArea.Right)
                    left = true;
                Velocity = new Vector2(1, 0);
                animation.flip = SpriteEffects.FlipHorizontally;
            }
            if (attackDelay > 0) attackDelay--;
            // When the hero is within 80 pixels and the cooldown is over, it starts the wind-up
            // and plays the shock sound.
            if (Vector2.Distance(Sandbox.Self.hero.Position, Position) < 80 && attackDelay <= 0)
            {
                ChangeState("prepAttack");
                SoundManager.PlaySceneSoundFX("Peixe eletrico", false);
                attackDelay = 120;
                attackCounter = 0;
            }
        }

        void UpdateAttack()
        {
            // Hurts a hero within 64 pixels on each frame, and after about 180 frames switches to
            // return.
            if (Vector2.Distance(Sandbox.Self.hero.Position, Position) < 64)
                Sandbox.Self.hero.Hurt(2, collisionBounds, true, false, 1f, "shock", false, false);
            attackCounter++;

            if (attackCounter > 180)
                ChangeState("return");
        }

        public override void CalculateCollisionBounds()
        {
            // A thin 64 by 8 strip centred on Position.
            collisionBounds = new Rectangle((int)Position.X - 32, (int)Position.Y - 4, 64, 8);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Touch damage applies outside attack; during attack the radius check in UpdateAttack
            // handles damage.
            if (currentState.name != "attack" && otherObject is Hero)
                (otherObject as Hero).Hurt(2, collisionBounds, true, false, 1f, "", false, false);
            base.OnCollide(otherObject);
        }

        public Penumbra.Light GetLight()
        {
            light.Color = new Color(128, 196, 255);
            light.Intensity = intensity;
            light.SetScale = 600;
            light.Enabled = true;
            // Y is negated when placing the light, in both GetLight and UpdateLight.
            light.Position = new Vector2(collisionBounds.Center.X, -collisionBounds.Center.Y);
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }

        public void UpdateLight()
        {
            // Skips the update when scene lighting is off; GetLight still sets every property when
            // it is called.
            if (!Sandbox.Self.EnableLighting) return;

            light.Intensity = intensity;
            light.Position = new Vector2(collisionBounds.Center.X, -collisionBounds.Center.Y);
        }
    }
}
