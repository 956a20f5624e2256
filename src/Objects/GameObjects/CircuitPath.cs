/*
 * A tile of circuit wiring that becomes energized in one of three ways: it touches a CircuitSource
 * at Initialize, a lit block's circuit cell overlaps it, or a neighbouring path has filled. Once
 * energized, progress rises 0.05 per update, filling the tile and its light over about 20 updates.
 * At full progress it marks overlapping sockets connected and energizes one touching SmallCrystal
 * per update. Initialize builds the lists that Update reads, so it has to run first;
 * CircuitBlock.OnDestroy runs it again.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects
{
    class CircuitPath : Object2D, Engine.Core.Objects.ILightSource
    {
        public bool energized;
        public float progress;

        public List<CircuitBlock> _blocks;
        public List<CircuitPath> _nearPaths;
        public List<CircuitSocket> _nearSockets;
        public List<SmallCrystal> _nearSmallCrystals;

        PointLight light = new PointLight();

        public CircuitPath(Rectangle area) : base(Loader.LoadTexture("Objects/pyr_path_" + (Sandbox.Self.currentStage - 1), Loader.ContentGroup.LEVEL))
        {
            isSolid = false;
            collidesWithSolid = false;
            spriteLayer = 1;

            // Growing the bounds 2 pixels per side makes tiles placed edge to edge overlap; XNA's
            // Intersects treats rectangles that only share an edge as not intersecting, so
            // neighbours would not be found otherwise.
            area.Inflate(2, 2);
            collisionBounds = area;
            setOrigin(0, 0);
            spriteLayer = 1;

            this.ignoresCollision = true;

            SoundManager.CreateSound("Stream de luz", "Content/Sound/Level 4/Stream de luz.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Initialize()
        {
            // Blocks are kept unfiltered because they move; Update tests their circuit cells every
            // update.
            _blocks = Sandbox.Self.GetObjects<CircuitBlock>();
            _nearPaths = Sandbox.Self.GetObjects<CircuitPath>();

            // Walks backwards so each RemoveAt shifts only entries already visited; it keeps only
            // other paths whose inflated bounds overlap this one.
            for (int i = _nearPaths.Count - 1; i >= 0; i--)
            {
                CircuitPath item2Compare = _nearPaths[i];

                if (!item2Compare.collisionBounds.Intersects(this.collisionBounds) || item2Compare == this)
                {
                    _nearPaths.RemoveAt(i);
                }
            }

            this._nearSockets = Sandbox.Self.GetObjects<CircuitSocket>();

            for (int i = _nearSockets.Count - 1; i >= 0; i--)
            {
                if (!_nearSockets[i].collisionBounds.Intersects(this.collisionBounds))
                {
                    _nearSockets.RemoveAt(i);
                }
            }

            List<CircuitSource> sources = Sandbox.Self.GetObjects<CircuitSource>();

            // A path touching a source is energized here, before its first update.
            for (int i = sources.Count - 1; i >= 0; i--)
            {
                if (sources[i].collisionBounds.Intersects(this.collisionBounds))
                {
                    energized = true;
                }
            }

            this._nearSmallCrystals = Sandbox.Self.GetObjects<SmallCrystal>();
            for (int i = _nearSmallCrystals.Count - 1; i >= 0; i--)
            {
                if (!_nearSmallCrystals[i].collisionBounds.Intersects(this.collisionBounds))
                {
                    _nearSmallCrystals.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Left empty so the inflated area set in the constructor is never rebuilt from the
        /// position.
        /// </summary>
        public override void CalculateCollisionBounds()
        {

        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Checking neighbours for full progress makes the charge spread tile by tile, each
            // tile waiting for the previous one to fill.
            if (!energized)
            {
                {
                    int cnt = _blocks.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        var item = _blocks[i];
                        if (item.isLit)
                        {
                            if (item.circuitBounds.Intersects(collisionBounds))
                            {
                                this.energized = true;
                            }
                        }
                    }
                }

                {
                    int cnt = _nearPaths.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        if (_nearPaths[i].progress >= 1)
                        {
                            if (!energized)
                            {
                                energized = true;

                                // Off-screen paths become energized without playing the sound.
                                if (!onScreen)
                                    break;

                                SoundManager.PlaySceneSoundFX("Stream de luz", false).setVolume(0.66f);
                            }
                        }
                    }
                }
            }

            // Each tile takes about 20 updates to fill, so a chain of n tiles from a source fills
            // in roughly 20n updates.
            if (energized && progress < 1)
            {
                progress += 0.05f;
            }

            if (progress >= 1)
            {
                {
                    int cnt = _nearSockets.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        _nearSockets[i].connected = true;
                    }
                }

                {
                    int cnt = _nearSmallCrystals.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        var item = _nearSmallCrystals[i];

                        if (!item.energized)
                        {
                            item.energized = true;
                            SoundManager.PlaySceneSoundFX("Stream de luz", false).setVolume(1f);
                            // One crystal is energized per update and then removed from the list;
                            // the break leaves the loop right after RemoveAt has shifted the
                            // indices.
                            _nearSmallCrystals.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            UpdateLight();
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, Position, new Rectangle(0, 0, 32, 32), Color.White);
            // The filled frame is drawn over the base frame with alpha equal to progress, so it
            // fades in as the charge advances.
            spriteBatch.Draw(texture, Position, new Rectangle(0, 32, 32, 32), Color.White * progress);
        }

        public Penumbra.Light GetLight()
        {
            light.Color = new Color(128, 255, 255);
            // Intensity follows progress; UpdateLight also disables the light while progress is 0.
            light.Intensity = this.progress;
            light.SetScale = 64f;
            light.Enabled = true;
            light.Position = new Vector2(Position.X + 16, (float)collisionBounds.Center.Y);
            light.ShadowType = Sandbox.Self.shadowtype;
            light.CastsShadows = false;
            light.AutoControlEnabled = true;
            light.OverrideDisabledWhenDistant = true;

            return light;
        }

        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
            {
                return;
            }

            light.Enabled = this.progress > 0;
            light.Intensity = this.progress;
            light.Position = new Vector2(Position.X + 16, (float)collisionBounds.Center.Y);
        }
    }
}
