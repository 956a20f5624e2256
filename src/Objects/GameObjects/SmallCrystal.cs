/*
 * Shows a crystal that, once something sets energized, brightens over about 20 updates and then
 * turns its target switch on. Energy drives both the opacity of the glow frame and the intensity
 * of a Penumbra point light. Energy only ever increases here.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Objects.GameObjects
{
    class SmallCrystal : Object2D, ILightSource
    {
        public bool energized = false;
        float energy = 0;
        Switch switchy;
        /// <summary>
        /// Light offset from Position: X moves it 32 units right, and Y adds nothing to the
        /// vertical center.
        /// </summary>
        int Y = 0, X = 32;

        // Lighting
        private readonly PointLight light = new PointLight();

        public SmallCrystal(Vector2 position, string targetSwitch)
            : base(Loader.LoadTexture("Objects/pyr_crystal_small", Loader.ContentGroup.LEVEL))
        {
            Position = position;
            collisionBounds = new Rectangle(Position.intX(), Position.intY(),
                ObjectFramework.TILESIZE * 2, ObjectFramework.TILESIZE * 2);

            isSolid = false;
            collidesWithSolid = false;
            switchy = SwitchManager.local.GetSwitch(targetSwitch);

            setOrigin(0, 0);

            SoundManager.CreateSound("Cristal acendendo", "Content/Sound/Level 4/Cristal acendendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {
            // energy is exactly 0 only before the first increment, so the sound plays once.
            if (energized && energy == 0)
            {
                SoundManager.PlaySceneSoundFX("Cristal acendendo", false);
            }
            
            if (energized && energy < 1f)
            {
                // From 0 this reaches 1 after about 20 updates; float rounding can leave it at or
                // slightly above 1, which still satisfies the check below.
                energy += 0.05f;
            }

            // Written every update, so the switch stays off until the crystal is fully charged.
            switchy.value = energy >= 1;

            UpdateLight();
            
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(),
                ObjectFramework.TILESIZE * 2, ObjectFramework.TILESIZE * 2);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The top 64 by 64 frame is the unlit crystal, and the frame below it is overlaid with
            // opacity equal to energy.
            spriteBatch.Draw(texture, Position, new Rectangle(0, 0, 64, 64), Color.White);
            spriteBatch.Draw(texture, Position, new Rectangle(0, 64, 64, 64), Color.White * energy);
        }

        public Light GetLight()
        {
            light.Color = new Color(128, 255, 255);
            light.Intensity = energy;
            light.SetScale = 192;
            light.Enabled = true;
            light.Position = new Vector2(Position.X + X, collisionBounds.Center.Y + Y);
            light.ShadowType = Scenes.Sandbox.Self.shadowtype;

            return light;
        }

        public void UpdateLight()
        {
            if (!Scenes.Sandbox.Self.EnableLighting)
                return;

            light.Intensity = energy;
            light.Position = new Vector2(Position.X + X, collisionBounds.Center.Y + Y);
        }
    }
}
