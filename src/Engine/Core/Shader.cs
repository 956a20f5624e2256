/*
 * Runs full-screen post-process effects as a chain of render-target passes. ShaderManager keeps
 * two ordered static lists of shaders, one applied before scaling and one after. Each enabled
 * shader draws its input texture through its Effect into its own render target and returns it, and
 * that target becomes the input of the next shader. Subclasses create an 853x360 ShaderTarget in
 * their constructors, cache their EffectParameters, and move per-frame animation values forward in
 * Prepare. The water variants first draw a mask into a second target. ShockwaveEffect sets IsKill
 * once its duration has elapsed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using MelneTia.Core;
using Microsoft.Xna.Framework.Input;
using MelneTia.Objects;
using MelneTia.Scenes;

namespace MelneTia.Engine.Core
{
    class ShaderManager
    {
        /// <summary>
        /// Initialize must run before either list is used. Their order is the order in which the
        /// shaders are chained.
        /// </summary>
        public static List<Shader> preScalingShaders;
        public static List<Shader> postScalingShaders;
        public static Effect tintEffect;
        public static Effect colorizeEffect;

        public static void Initialize()
        {
            preScalingShaders = new List<Shader>();
            postScalingShaders = new List<Shader>();
        }

        public static void LoadEffects()
        {
            tintEffect = Loader.Load<Effect>("Shaders/Tint", Loader.ContentGroup.LEVEL);
            colorizeEffect = Loader.Load<Effect>("Shaders/Colorize", Loader.ContentGroup.LEVEL);
        }

        /// <summary>
        /// Tries the exact name first, then the name with "Sampler" appended. For example, "Mask"
        /// falls back to "MaskSampler". Returns null if neither exists.
        /// </summary>
        public static EffectParameter GetSamplerParameter(Effect effect, string parameterName)
        {
            return effect.Parameters[parameterName] ?? effect.Parameters[parameterName + "Sampler"];
        }

        /// <summary>
        /// Disabled shaders are skipped and the texture passes through unchanged. With no enabled
        /// shaders, the input target itself is returned.
        /// </summary>
        public static RenderTarget2D ApplyPreScalingShaders(SpriteBatch spriteBatch, RenderTarget2D texture)
        {
            var tempTexture = texture;

            for (var i = 0; i < preScalingShaders.Count; i++)
            {
                var shader = preScalingShaders[i];
                if (shader.IsEnabled())
                {
                    tempTexture = shader.Apply(spriteBatch, tempTexture);
                }
            }

            return tempTexture;
        }

        /// <summary>
        /// Every slot holds the same SamplerState instance. A size of 0 gives an empty array.
        /// </summary>
        public static SamplerState[] BuildSampleStateArray(uint size, SamplerState samplerState)
        {
            var samplers = new SamplerState[size];
            for (var i = 0; i < size; i++)
            {
                samplers[i] = samplerState;
            }

            return samplers;
        }

        public static RenderTarget2D ApplyPostScalingShaders(SpriteBatch spriteBatch, RenderTarget2D texture)
        {
            var tempTexture = texture;

            for (var i = 0; i < postScalingShaders.Count; i++)
            {
                var shader = postScalingShaders[i];
                if (shader.IsEnabled())
                {
                    tempTexture = shader.Apply(spriteBatch, tempTexture);
                }
            }

            return tempTexture;
        }

        /// <summary>
        /// Only disposes shaders still in the lists. The lists themselves are not cleared.
        /// </summary>
        public static void Dispose()
        {
            foreach (var shader in preScalingShaders)
            {
                shader.Dispose();
            }

            foreach (var shader in postScalingShaders)
            {
                shader.Dispose();
            }
        }
    }

    public class Shader : IDisposable
    {
        protected bool IsDisposed;
        protected Effect Effect;
        public bool IsKill;
        /// <summary>
        /// Subclasses must assign this target. Because each shader reuses its one target, the
        /// texture it returned is overwritten the next time that shader runs.
        /// </summary>
        protected RenderTarget2D ShaderTarget;
        protected bool Enabled;

        public Shader(string fxPath)
        {
            Effect = Loader.Load<Effect>(fxPath, Loader.ContentGroup.LEVEL);
            IsKill = false;
            Enabled = true;
        }

        /// <summary>
        /// Per-frame hook for advancing effect parameters. The base version does nothing.
        /// </summary>
        public virtual void Prepare()
        {
        }

        public virtual void Enable()
        {
            Enabled = true;
        }

        public virtual void Disable()
        {
            Enabled = false;
        }

        public virtual bool IsEnabled()
        {
            return Enabled;
        }

        public Effect GetEffect()
        {
            return Effect;
        }

        /// <summary>
        /// Renders the input at the origin with a white tint, so no colour is changed, through the
        /// effect's first pass into ShaderTarget.
        /// </summary>
        public virtual RenderTarget2D Apply(SpriteBatch spriteBatch, Texture2D texture)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(ShaderTarget);

            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            // Immediate mode applies SpriteBatch's states at Begin, so the effect pass applied
            // afterwards replaces its default shader for the draw.
            spriteBatch.Begin(
                SpriteSortMode.Immediate,
                BlendState.AlphaBlend,
                null,null,null,
                null);

            // Set after Begin so they override the sampler Begin applied to slot 0. Slot 1 covers
            // a second texture, such as the water mask.
            HeroGame.Self.GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
            HeroGame.Self.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

            Effect.Techniques[0].Passes[0].Apply();

            spriteBatch.Draw(texture, Vector2.Zero, Color.White);
            spriteBatch.End();
            // Puts the back buffer back as the render target so the caller can draw or chain the
            // returned target.
            HeroGame.Self.GraphicsDevice.SetRenderTarget(null);
            return ShaderTarget;
        }

        public virtual void Dispose()
        {
            // The flag makes repeated calls, such as from the finaliser, a no-op.
            if (IsDisposed) return;
            IsDisposed = true;
            ShaderTarget.Dispose();
        }

        ~Shader()
        {
            Dispose();
        }
    }

    class RadialBlurShader : Shader
    {
        public Vector2 Position;

        private float _width = -0.03f;
        private float _gritoVariation;

        private readonly EffectParameter _blurWidthShaderParam;

        public RadialBlurShader(Vector2 position)
            : base("Shaders/RadialBlur")
        {
            Position = position;

            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);

            Effect.Parameters[0].SetValue(new Vector2(0.5f, 0.5f));
            Effect.Parameters[1].SetValue(1f);

            _blurWidthShaderParam = Effect.Parameters[2];

            Effect.Parameters["nsamples"].SetValue(8f);
        }

        public override void Prepare()
        {
            _gritoVariation += 0.5f;
            // The cosine term swings ±0.025 around -0.075, so the blur width stays between -0.1
            // and -0.05. At 0.5 rad per call, one cycle takes about 12.6 calls.
            _width = -0.075f + (float)Math.Cos(_gritoVariation) * 0.025f;

            _blurWidthShaderParam.SetValue(_width);
        }
    }

    class ColorMultiplyShader : Shader
    {
        private float _gritoVariation;

        private readonly EffectParameter _progress;

        public ColorMultiplyShader()
            : base("Shaders/ColorMultiply")
        {
            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);

            _progress = Effect.Parameters["progress"];
            Effect.Parameters["increment"].SetValue(0.4f);
        }

        public override void Prepare()
        {
            _gritoVariation += 0.1f;
            // cos+1 lies in 0 to 2, and the clamp flattens the upper half to 1. Progress therefore
            // sits at 1 while the cosine is non-negative and dips toward 0 otherwise. At 0.1 rad
            // per call, a full cycle takes about 63 calls.
            float progressValue = MathHelper.Clamp((float)Math.Cos(_gritoVariation) + 1, 0, 1);
            _progress.SetValue(progressValue);
        }
    }

    class HeatShader : Shader
    {
        private float _variation;
        private float _cameraOffsetY;
        private readonly EffectParameter _heatShaderOffsetParam;
        private readonly EffectParameter _heatShadervariationParam;

        public HeatShader()
            : base("Shaders/HeatEffect")
        {
            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);

            _variation = 0;
            _cameraOffsetY = 0f;
            _heatShaderOffsetParam = Effect.Parameters["offsetY"];
            _heatShadervariationParam = Effect.Parameters["variationDislocation"];
        }

        public override void Prepare()
        {
            _variation += 0.1f;
            _cameraOffsetY = -Sandbox.Self.camera.effectiveDrawPosition.Y;

            _heatShadervariationParam.SetValue(_variation);
            // The camera's vertical draw position is normalised by the 360-pixel target height.
            // For example, a camera Y of 180 gives an offset of -0.5.
            _heatShaderOffsetParam.SetValue(_cameraOffsetY / ShaderTarget.Height);
        }

        /// <summary>
        /// Same as the base pass except that only sampler slot 0 is forced to PointClamp.
        /// </summary>
        public override RenderTarget2D Apply(SpriteBatch spriteBatch, Texture2D texture)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(ShaderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(
                SpriteSortMode.Immediate,
                BlendState.AlphaBlend,
                null, null, null,
                null);

            HeroGame.Self.GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;


            Effect.Techniques[0].Passes[0].Apply();

            spriteBatch.Draw(texture, Vector2.Zero, Color.White);
            spriteBatch.End();
            HeroGame.Self.GraphicsDevice.SetRenderTarget(null);
            return ShaderTarget;
        }
    }

    class WaterEffect : Shader
    {
        private float _variation;
        private float _cameraOffsetY;
        private readonly RenderTarget2D _maskTarget;
        private readonly EffectParameter _waterShaderOffsetParam;
        private readonly EffectParameter _waterShadervariationParam;
        private readonly EffectParameter _waterShaderMaskParam;

        public WaterEffect()
            : base("Shaders/WaterEffect")
        {
            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);
            _variation = 0;
            _cameraOffsetY = 0f;
            _maskTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, ShaderTarget.Width, ShaderTarget.Height);
            _waterShaderOffsetParam = Effect.Parameters["offsetY"];
            _waterShadervariationParam = Effect.Parameters["variationDislocation"];
            _waterShaderMaskParam = Effect.Parameters["MaskTexture"];

        }

        public override void Prepare()
        {
            _variation += 0.07f;
            _waterShadervariationParam.SetValue(_variation);
            _waterShaderOffsetParam.SetValue(_cameraOffsetY / ShaderTarget.Height);
        }

        public override RenderTarget2D Apply(SpriteBatch spriteBatch, Texture2D texture)
        {
            // First pass: draws tile layer 3, in world space through the camera transform, onto a
            // transparent target. That target becomes the MaskTexture for the second pass.
            HeroGame.Self.GraphicsDevice.SetRenderTarget(_maskTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(
                SpriteSortMode.Deferred,
                BlendState.AlphaBlend,
                Sandbox.Self.camera.CalculateTransformMatrix());
            Sandbox.Self.tilemap.DrawLayer(spriteBatch, 3, Sandbox.Self.camera.GetRelevantTiles(16, 4, 4));
            spriteBatch.End();

            HeroGame.Self.GraphicsDevice.SetRenderTarget(ShaderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            // Must be set before the Immediate-mode pass is applied so the effect samples this
            // frame's mask.
            _waterShaderMaskParam.SetValue(_maskTarget);
            spriteBatch.Begin(
                SpriteSortMode.Immediate,
                BlendState.AlphaBlend,
                null, null, null,
                null);

            HeroGame.Self.GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
            HeroGame.Self.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

            Effect.Techniques[0].Passes[0].Apply();

            spriteBatch.Draw(texture, Vector2.Zero, Color.White);
            spriteBatch.End();
            HeroGame.Self.GraphicsDevice.SetRenderTarget(null);
            return ShaderTarget;
        }

        public override void Dispose()
        {
            if (IsDisposed) return;
            _maskTarget.Dispose();
            base.Dispose();
        }
    }

    class MovableWaterEffect : Shader
    {
        private float _variation;
        private float _cameraOffsetY;
        private readonly RenderTarget2D _maskTarget;
        private readonly EffectParameter _waterShaderOffsetParam;
        private readonly EffectParameter _waterShadervariationParam;
        private readonly EffectParameter _waterShaderMaskParam;
        /// <summary>
        /// Draw callback run inside the mask pass, already in a SpriteBatch Begin with the camera
        /// transform. When it is null, the mask stays fully transparent.
        /// </summary>
        public Action DrawWater;

        public MovableWaterEffect()
            : base("Shaders/WaterEffect")
        {
            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);
            _variation = 0;
            _cameraOffsetY = 0f;
            _maskTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, ShaderTarget.Width, ShaderTarget.Height);
            _waterShaderOffsetParam = Effect.Parameters["offsetY"];
            _waterShadervariationParam = Effect.Parameters["variationDislocation"];
            _waterShaderMaskParam = Effect.Parameters["MaskTexture"];
        }

        public override void Prepare()
        {
            _variation += 0.07f;
            _waterShadervariationParam.SetValue(_variation);
            _waterShaderOffsetParam.SetValue(_cameraOffsetY / ShaderTarget.Height);
        }

        public override RenderTarget2D Apply(SpriteBatch spriteBatch, Texture2D texture)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(_maskTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(
                SpriteSortMode.Deferred,
                BlendState.AlphaBlend,
                Sandbox.Self.camera.CalculateTransformMatrix());
            DrawWater?.Invoke();
            spriteBatch.End();

            HeroGame.Self.GraphicsDevice.SetRenderTarget(ShaderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            _waterShaderMaskParam.SetValue(_maskTarget);
            spriteBatch.Begin(
                SpriteSortMode.Immediate,
                BlendState.AlphaBlend,
                null, null, null,
                null);

            HeroGame.Self.GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
            HeroGame.Self.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

            Effect.Techniques[0].Passes[0].Apply();

            spriteBatch.Draw(texture, Vector2.Zero, Color.White);
            spriteBatch.End();
            HeroGame.Self.GraphicsDevice.SetRenderTarget(null);
            return ShaderTarget;
        }

        public override void Dispose()
        {
            if (IsDisposed) return;
            _maskTarget.Dispose();
            base.Dispose();
        }
    }

    class ShockwaveEffect : Shader
    {
        public Vector3 _shockParams;

        private readonly float _size;
        private readonly bool _reverse;
        private readonly int _durationMs;
        private float _progress;
        private float _effectiveness;
        private int _currentTime;
        private readonly DynamicObject _followObject;

        private EffectParameter _centerParam;
        private EffectParameter _shockEffectParams;
        private EffectParameter _progressParam;
        private EffectParameter _effectivinessParam;

        public ShockwaveEffect(int durationMs, float size,Vector2 position, bool reverse, DynamicObject followObject = null)
            : base("Shaders/ShockwaveEffect")
        {
            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);
            _progress = 0;
            _shockParams = new Vector3(10.0f, 0.9f, 0.1f);
            _effectiveness = 1;
            _durationMs = durationMs;
            _size = size;
            _currentTime = 0;
            _followObject = followObject;
            _reverse = reverse;

            _centerParam = Effect.Parameters["center"];
            _progressParam = Effect.Parameters["progress"];
            _shockEffectParams = Effect.Parameters["shockParams"];
            _effectivinessParam = Effect.Parameters["effectiveness"];

            // The screen-space position is converted to 0–1 texture coordinates. For example,
            // (426.5, 180) on the 853x360 target becomes (0.5, 0.5).
            _centerParam.SetValue(new Vector2(position.X / ShaderTarget.Width, position.Y / ShaderTarget.Height));
            // Passes height/width, about 0.422 here, as the X scale.
            Effect.Parameters["aspectRationFix"].SetValue(new Vector2((float)ShaderTarget.Height / ShaderTarget.Width , 1));
        }

        public override void Prepare()
        {
            // Adds 16 ms per call until the elapsed time passes _durationMs, then sets IsKill
            // without advancing further.
            if (_currentTime > _durationMs)
            {
                IsKill = true;
                return;
            }

            _currentTime += 16;
        }

        public override RenderTarget2D Apply(SpriteBatch spriteBatch, Texture2D texture)
        {
            // When following an object, the centre is recomputed on every Apply from that object's
            // current screen position.
            if (_followObject != null)
            {
                Vector2 pos = Sandbox.Self.camera.ObjectPositionOnScreen(_followObject.Position);
                _centerParam.SetValue(new Vector2(pos.X / ShaderTarget.Width, pos.Y / ShaderTarget.Height));
            }

            // Both values come from Tween.CubicEaseOut with the elapsed time, start 0, change
            // _size or 1, and _durationMs. Effectiveness is taken as 1 minus its eased value.
            _progress = (float)Tween.CubicEaseOut(_currentTime, 0f, _size, _durationMs);
            _effectiveness = 1-(float)Tween.CubicEaseOut(_currentTime, 0f, 1, _durationMs);

            if (_reverse)
            {
                // Reversing mirrors the ring size, so it runs from _size back toward 0 over the
                // same easing.
                _progress = _size - _progress;
            }
     
            _progressParam.SetValue(_progress);
            _shockEffectParams.SetValue(_shockParams);
            _effectivinessParam.SetValue(_effectiveness);

            // The parameters are set before the base pass so they take effect when it applies the
            // effect.
            return base.Apply(spriteBatch, texture);
        }
    }
}
