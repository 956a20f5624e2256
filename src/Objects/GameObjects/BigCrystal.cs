/*
 * Runs a large crystal that charges up as the circuit paths touching it complete. Initialize keeps
 * only the CircuitPath objects whose bounds overlap the crystal's fixed collision box. Each Update
 * records every such path whose progress has reached 1, playing a pitched sound for each newly
 * recorded path. Energy creeps toward the number of recorded paths, and the "big_crystal" switch
 * turns on once it reaches 4. Energy also chooses the sprite frame row and sets the point light's
 * intensity and size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Engine.Tilemap;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Music;
using MelneTia;
using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    class BigCrystal : Object2D, ILightSource
    {
        /// <summary>
        /// Fractional charge level that only ever rises. Its integer part picks a 160-pixel frame
        /// row, and its fraction blends in the next row.
        /// </summary>
        float energy;

        Switch switchy;

        public List<CircuitPath> _nearPaths;

        Penumbra.PointLight light = new Penumbra.PointLight();

        List<CircuitPath> energizedSources = new List<CircuitPath>();

        public BigCrystal()
            : base(Loader.LoadTexture("Objects/pyr_crystal_big"))
        {
            setOrigin(0f, 0f);

            switchy = SwitchManager.local.GetSwitch("big_crystal");

            ignoresCollision = true;

            SoundManager.CreateSound("Cristal acendendo", "Content/Sound/Level 4/Cristal acendendo.ogg", FMOD.MODE._2D | FMOD.MODE.LOOP_OFF);
        }

        public override void Initialize()
        {
            base.Initialize();

            // CalculateCollisionBounds is overridden to do nothing, so this inset 90x64 box is not
            // recomputed by it.
            collisionBounds = new Rectangle(Position.intX() + 35, Position.intY() + 64, 90, 64);

            _nearPaths = Sandbox.Self.GetObjects<CircuitPath>();

            // Walks backwards so that RemoveAt does not shift an unvisited path into the index
            // just checked.
            for (int i = _nearPaths.Count - 1; i >= 0; i--)
            {
                CircuitPath path = _nearPaths[i];
                if (!path.collisionBounds.Intersects(this.collisionBounds))
                {
                    _nearPaths.RemoveAt(i);
                }
            }
        }

        public override void CalculateCollisionBounds()
        {
        }

        public override void Update(GameTime gameTime)
        {
            // Climbs 0.02 per frame toward the source count. With one source, energy reaches about
            // 1 after 50 frames, and it can overshoot by less than one step.
            if (energy < energizedSources.Count)
                energy += 0.02f;

            switchy.value = energy >= 4f;

            // on complete
            int ncount = _nearPaths.Count;
            for (int i = 0; i < ncount; i++)
            {
                CircuitPath path = _nearPaths[i];
                // The Contains check counts each path once, even though its progress stays at or
                // above 1.
                if (path.progress >= 1f && !energizedSources.Contains(path))
                {
                    energizedSources.Add(path);
                    FMOD.Channel channel = SoundManager.PlaySceneSoundFX("Cristal acendendo", true);
                    // Uses the energy before it catches up to the new count. Energy 0 gives pitch
                    // 0.5, and energy 2 gives 1.0.
                    float pitch = 0.5f + energy/4f;
                    channel.setPitch(pitch);
                    channel.setPaused(false);
                }
            }

            UpdateLight();

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Energy 2.5 draws row 2 fully and row 3 at 50% opacity. At energy 4 or more, only the
            // base row is drawn.
            spriteBatch.Draw(texture, Position, new Rectangle(0,160*(int)(energy),160,160), Color.White);

            if (energy < 4f)
                spriteBatch.Draw(texture, Position, new Rectangle(0,160*(int)(energy+1),160,160), Color.White*(energy - (int)energy));
        }

        public Penumbra.Light GetLight()
        {
            light.Color = new Color(128, 255, 255);
            light.Intensity = energy / 2f;
            // Energy 0 gives scale 64, and energy 4 gives 320.
            light.SetScale = (32 + (32 * energy))*2;
            light.Enabled = true;
            light.Position = new Vector2(Position.X + 80, Position.Y + 88);
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }

        /// <summary>
        /// Refreshes only the energy-dependent fields each frame, and does nothing while lighting
        /// is disabled.
        /// </summary>
        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting) return;
            light.Intensity = energy / 2f;
            light.SetScale = (32 + (32 * energy)) * 2;
            light.Position = new Vector2(Position.X + 80, Position.Y + 88);
        }
    }
}
