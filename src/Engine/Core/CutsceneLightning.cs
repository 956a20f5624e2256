/*
 * A one-shot lightning bolt 444 units tall. It plays its strip animation once, and on frame 5
 * shakes the camera (if enabled) and plays the strike sound at the given volume. From frame 6 it
 * hurts a colliding Hero, and it flags itself with kill when the animation finishes. It also
 * supplies a red point light that follows its position while scene lighting is on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects;
using MelneTia.Scenes;
using Penumbra;
using MelneTia.Engine.Core.Objects;
using MelneTia.Core;

namespace MelneTia.Engine.Core
{
    class CutsceneLightning : AnimatedObject, ILightSource
    {
        /// <summary>
        /// The bolt owns a single PointLight. GetLight fills in its look and UpdateLight moves it.
        /// </summary>
        private PointLight light = new PointLight();
        private bool shakeScreen;
        private float sfxVolume;
        private bool hurtHero;

        public CutsceneLightning(Vector2 position, bool shakeScreen = true, float sfxVolume = 0.7f, int spriteLayer = 4, bool hurtHero = true, bool gambiarra = false) : base(Loader.LoadTexture("Objects/thunderbolt", Loader.ContentGroup.LEVEL))
        {
            Position = position;
            this.shakeScreen = shakeScreen;
            this.sfxVolume = sfxVolume;
            this.hurtHero = hurtHero;
            // With gambiarra set, the bolt plays only frames 6 to 10 of the strip instead of 6
            // followed by 0 to 10.
            if(gambiarra)
                animation.AddAnimationC("boom", 64, 444, new int[] { 6, 7, 8, 9, 10 }, 4, Animation.LoopType.LoopOnce);
            else
                animation.AddAnimationC("boom", 64, 444, new int[] { 6, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, 4, Animation.LoopType.LoopOnce);
            animation.SetAnimation("boom");
            this.spriteLayer = spriteLayer;
            // The sound is created with looping off, so each trigger plays it once.
            SoundManager.CreateSound("lightning_boom", "Content/Enemies/bossSorcerer/Feiticeiro Lightning strike.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            collidesWithSolid = false;
            
        }

        public override void Update(GameTime gameTime)
        {
            if (animation.currentFrame == 5)
            {
                if (shakeScreen == true)
                {
                    Sandbox.Self.cameraManager.ShakeCamera(10, 2f, false, false);
                }
                SoundManager.PlaySceneSoundFX("lightning_boom").setVolume(sfxVolume);
            }
            base.Update(gameTime);

            // This is checked after base.Update, so the bolt is flagged on the same update its
            // animation finishes.
            if (animation.currentAnimation.isFinished == true)
            {
                kill = true;
            }
            UpdateLight();
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Damage applies only from frame 6 on and only to a Hero. The bolt's collision bounds
            // are passed to Hurt.
            if (hurtHero == true && otherObject is Hero && animation.currentFrame >= 6)
            {
                (otherObject as Hero).Hurt(0, collisionBounds, true,false,1f,"",false,false);
            }
            base.OnCollide(otherObject);
        }
        public override void CalculateCollisionBounds()
        {
            // The bounds are 48 wide, centered on X and rising 444 above Position, so Position is
            // the bolt's ground point.
            collisionBounds = new Rectangle(Position.intX() - 24, Position.intY() - 444, 48, 444);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The sprite is drawn centered 222 up, half of 444, which lines it up with the
            // collision bounds.
            animation.DrawCentered(spriteBatch, Position + new Vector2(0, -222));
        }

        public Light GetLight()
        {
            // Color, intensity, scale and shadow type are set again on every call. Position is set
            // separately by UpdateLight.
            light.Color = new Color(255, 80, 80);
            light.Intensity = 1;
            light.SetScale = 512;
            light.Enabled = true;
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }

        public void UpdateLight()
        {
            // With lighting off, the light's position is left where it was.
            if (Sandbox.Self.EnableLighting == false)
                return;

            light.Position = Position;
        }
    }
}
