/*
 * A pedestal whose appearance is set by choosing one of five single-frame animations. It also
 * places a glowing crystal above itself and adds it to the scene. Activate works only once: it
 * shows pedestal frame 4 and switches the crystal to its activated animation and full light
 * strength. BeaconCrystal drives a Penumbra point light whose color and intensity scale with _gain
 * and are refreshed on every Update while scene lighting is on.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Objects.GameObjects
{
    public class CrystalBeacon : AnimatedObject
    {
        BeaconCrystal _crystal;

        bool _activated;

        public bool Activated
        {
            get { return _activated; }
        }
        
        public CrystalBeacon(Vector2 position) :base(Loader.LoadTexture("Objects/pedestal1-crystal",Loader.ContentGroup.LEVEL))
        {
            Position = position + new Vector2(40, 51);
            int frameCount = 5;

            int width = animation.spriteSheet.Width/frameCount;
            int height = animation.spriteSheet.Height;

            // Each frame becomes its own one-frame animation taken from column i. A 400-px sheet
            // gives 80-px frames, and frame3 starts at x 240. SetAnimationFrame therefore accepts
            // 0 to 4.
            for (int i = 0; i < frameCount; i++)
            {
                animation.AddAnimationC("frame" + i.ToString(), width, height, 1, 64, Animation.LoopType.FixedLastFrame,
                    width*i, 0, 0, 0, null);
            }

            animation.SetAnimation("frame0", false);

            // Bottom-center origin, so Position marks the base of the pedestal.
            animation.origin = new Vector2(width / 2, height);

            ignoresCollision = true;

            spriteLayer -= 1;

            // The crystal is created and added to the scene here, so constructing a beacon
            // requires Sandbox.Self to exist.
            _crystal = new BeaconCrystal(Position + new Vector2(-23,-44));

            Sandbox.Self.AddObject(_crystal);

        }

        public void Activate()
        {
            if (_activated) return;
            _activated = true;
            SetAnimationFrame(4);
            _crystal.Activate();
        }

        public void SetAnimationFrame(int f)
        {
            animation.SetAnimation("frame" + f.ToString(), false);
        }

    }

    class BeaconCrystal : AnimatedObject, ILightSource
    {

        Vector2 _originalPos;

        float _gain;

        PointLight light = new PointLight();
        Color lightColor = new Color(50, 255, 50);

        public BeaconCrystal(Vector2 position) : base(null)
        {
            texture = Loader.LoadTexture("Objects/crystal-small-sheet",Loader.ContentGroup.LEVEL);
            CalculateSource();
            Position = _originalPos = position;

            animation = new Animation(texture);

            int width = texture.Width/7;
            int height = texture.Height/2;

            // The sheet is 7 columns by 2 rows. Idle loops the top row, while brilha and activated
            // use the second row. Brilha falls back to idle when it finishes, and activated stays
            // on its last frame.
            animation.AddAnimationC("idle", width, height, 7, 8, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);

            animation.AddAnimationC("brilha", width, height, 5, 4, Animation.LoopType.FixedLastFrame, 0, height, 0, 0,
                () =>
                {
                    animation.SetAnimation("idle", false);    
                });

            animation.AddAnimationC("activated", width, height, 5, 4, Animation.LoopType.FixedLastFrame, 0, height, 0, 0,
                null);




            animation.SetAnimation("idle", false);

        
            setOrigin(0.5f,0.5f);
            
            _gain = 0.5f;

            spriteLayer -= 1;

            ignoresCollision = true;
            collidesWithSolid = false;
            lowPriority = false;
        }

        public override void Update(GameTime gameTime)
        {
            // Eases any draw offset back to zero by 10% per frame, so 10 becomes 9, then 8.1.
            drawOffset = Vector2.Lerp(drawOffset, Vector2.Zero, 0.1f);
            animation.Update();
            UpdateLight();
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
        }

        public void Activate()
        {
            animation.SetAnimation("activated", false);
            // Doubles the light from its initial 0.5 gain: intensity goes from 1.25 to 2.5, and
            // the color goes from half to full strength.
            _gain = 1f;
            
        }

        public Penumbra.Light GetLight()
        {
            light.Color = lightColor * _gain;
            light.Intensity = (2.5f) *_gain;
            light.SetScale = 320;
            light.Enabled = true;
            light.Position = new Vector2(Position.X, Position.Y);
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }

        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting) return;
            light.Color = lightColor * _gain;
            light.Intensity = (2.5f) * _gain;
            light.Position = new Vector2(Position.X, Position.Y);
        }
    }
}
