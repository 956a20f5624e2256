// Stand-in for the Penumbra 2D lighting library (namespace Penumbra).
// It keeps the lights and shadow hulls and lights the scene with a light map: the ambient colour
// plus each enabled light's glow, multiplied over the scene. Hulls are kept but cast no shadows.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra.Geometry;

namespace Penumbra.Geometry
{
    public struct BoundingRectangle
    {
        public Vector2 Min;
        public Vector2 Max;

        public BoundingRectangle(Vector2 min, Vector2 max)
        {
            Min = min;
            Max = max;
        }

        public bool Intersects(BoundingRectangle other)
        {
            return Min.X <= other.Max.X && Max.X >= other.Min.X && Min.Y <= other.Max.Y && Max.Y >= other.Min.Y;
        }
    }
}

namespace Penumbra
{
    public enum ShadowType
    {
        Occluded
    }

    public abstract class Light
    {
        private Vector2 _position;
        private Vector2 _scale = Vector2.One;
        private BoundingRectangle _bounds;
        public bool _worldDirty = true;

        public bool Enabled { get; set; } = true;
        public Color Color { get; set; } = Color.White;
        public float Intensity { get; set; } = 1f;
        public float Radius { get; set; }
        public bool CastsShadows { get; set; } = true;
        public ShadowType ShadowType { get; set; }
        public bool AutoControlEnabled { get; set; }
        public bool OverrideDisabledWhenDistant { get; set; }

        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; _worldDirty = true; }
        }

        // The light's size in world units: its glow reaches Scale / 2 from Position.
        public Vector2 Scale
        {
            get { return _scale; }
            set { _scale = value; _worldDirty = true; }
        }

        public float SetScale
        {
            set { Scale = new Vector2(value); }
        }

        public BoundingRectangle Bounds
        {
            get { return _bounds; }
        }

        public void Update()
        {
            Vector2 half = _scale / 2f;
            _bounds = new BoundingRectangle(_position - half, _position + half);
            _worldDirty = false;
        }
    }

    public class PointLight : Light
    {
    }

    public class Hull
    {
        private readonly Vector2[] _points;
        private Vector2 _position;
        private Vector2 _scale = Vector2.One;
        private BoundingRectangle _bounds;

        public bool Enabled { get; set; } = true;
        public bool Dirty { get; set; } = true;

        public Hull(params Vector2[] points)
        {
            _points = points;
        }

        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; Dirty = true; }
        }

        public Vector2 Scale
        {
            get { return _scale; }
            set { _scale = value; Dirty = true; }
        }

        public BoundingRectangle Bounds
        {
            get
            {
                if (Dirty)
                {
                    Vector2 min = new Vector2(float.MaxValue), max = new Vector2(float.MinValue);
                    foreach (Vector2 point in _points)
                    {
                        Vector2 world = point * _scale + _position;
                        min = Vector2.Min(min, world);
                        max = Vector2.Max(max, world);
                    }
                    _bounds = new BoundingRectangle(min, max);
                    Dirty = false;
                }
                return _bounds;
            }
        }

        // A unit square around the origin, so that Scale is its size in world units.
        public static Hull CreateRectangle(Vector2? scale = null, Vector2? position = null, float rotation = 0f, Vector2? origin = null)
        {
            Vector2 offset = origin ?? Vector2.Zero;
            Matrix turn = Matrix.CreateRotationZ(rotation);
            Vector2[] points =
            {
                new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f)
            };
            for (int i = 0; i < points.Length; i++)
                points[i] = Vector2.Transform(points[i] - offset, turn);
            return new Hull(points)
            {
                Scale = scale ?? Vector2.One,
                Position = position ?? Vector2.Zero
            };
        }
    }

    public class PenumbraComponent : IDisposable
    {
        private static readonly BlendState AddLight = new BlendState
        {
            ColorSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One,
            AlphaDestinationBlend = Blend.One
        };

        private static readonly BlendState MultiplyLight = new BlendState
        {
            ColorSourceBlend = Blend.Zero,
            ColorDestinationBlend = Blend.SourceColor,
            AlphaSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.One
        };

        private const int GlowSize = 64;

        private readonly Game _game;
        private readonly Viewport _viewport;
        private RenderTarget2D _scene;
        private RenderTarget2D _lightMap;
        private Texture2D _glow;
        private RenderTargetBinding[] _previousTargets;

        public SpriteBatch spriteBatch;

        public List<Light> Lights { get; } = new List<Light>();
        public List<Hull> Hulls { get; } = new List<Hull>();
        public Color AmbientColor { get; set; } = Color.Black;
        public Matrix Transform { get; set; } = Matrix.Identity;

        public PenumbraComponent(Game game, Viewport viewport)
        {
            _game = game;
            _viewport = viewport;
        }

        public void Initialize()
        {
            GraphicsDevice device = _game.GraphicsDevice;
            _scene = new RenderTarget2D(device, _viewport.Width, _viewport.Height);
            _lightMap = new RenderTarget2D(device, _viewport.Width, _viewport.Height);

            Color[] pixels = new Color[GlowSize * GlowSize];
            Vector2 center = new Vector2((GlowSize - 1) / 2f);
            for (int y = 0; y < GlowSize; y++)
            {
                for (int x = 0; x < GlowSize; x++)
                {
                    float falloff = MathHelper.Clamp(1f - Vector2.Distance(new Vector2(x, y), center) / (GlowSize / 2f), 0f, 1f);
                    pixels[y * GlowSize + x] = new Color(new Vector3(falloff * falloff));
                }
            }
            _glow = new Texture2D(device, GlowSize, GlowSize);
            _glow.SetData(pixels);
        }

        public void Update(GameTime gameTime)
        {
            foreach (Light light in Lights)
                if (light._worldDirty)
                    light.Update();
        }

        // The scene is drawn into the component's own target until Draw lights it into the previous one.
        public void BeginDraw()
        {
            GraphicsDevice device = _game.GraphicsDevice;
            _previousTargets = device.GetRenderTargets();
            device.SetRenderTarget(_scene);
            device.Clear(Color.Black);
        }

        public void Draw(GameTime gameTime)
        {
            GraphicsDevice device = _game.GraphicsDevice;
            device.SetRenderTarget(_lightMap);
            device.Clear(AmbientColor);
            spriteBatch.Begin(SpriteSortMode.Deferred, AddLight, SamplerState.LinearClamp, null, null, null, Transform);
            foreach (Light light in Lights)
            {
                if (!light.Enabled)
                    continue;
                Color tint = new Color(light.Color.ToVector3() * light.Intensity);
                spriteBatch.Draw(_glow, light.Position, null, tint, 0f, new Vector2(GlowSize / 2f), light.Scale / GlowSize, SpriteEffects.None, 0f);
            }
            spriteBatch.End();

            device.SetRenderTargets(_previousTargets);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, null, null);
            spriteBatch.Draw(_scene, Vector2.Zero, Color.White);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, MultiplyLight, SamplerState.PointClamp, null, null);
            spriteBatch.Draw(_lightMap, Vector2.Zero, Color.White);
            spriteBatch.End();
        }

        public void Dispose()
        {
            _scene?.Dispose();
            _lightMap?.Dispose();
            _glow?.Dispose();
        }
    }
}
