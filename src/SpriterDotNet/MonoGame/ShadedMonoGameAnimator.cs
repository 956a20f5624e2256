using System.Collections.Generic;
using MelneTia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriterDotNet.MonoGame.Sprites;
using SpriterDotNet.Providers;

namespace SpriterDotNet.MonoGame
{
    public class ShadedMonoGameAnimator : MonoGameAnimator
    {
        public Vector2 DrawOffset;
        public float eyeAlpha = 1;

        private static readonly TextureSprite shadedSprite = new TextureSprite(null);

        public ShadedMonoGameAnimator(SpriterEntity entity, DefaultProviderFactory<ISprite, string> providerFactory, Stack<SpriteDrawInfo> drawInfoPool = null)
            : base(entity, providerFactory, drawInfoPool)
        {
        }

        public bool HasPoint(string name)
        {
            return FrameData != null && FrameData.PointData.ContainsKey(name);
        }

        public Vector2 GetPoint(string name)
        {
            return HasPoint(name) ? GetWorldPosition(FrameData.PointData[name]) : Position;
        }

        public float GetPointRotation(string name)
        {
            return HasPoint(name) ? GetWorldRotation(FrameData.PointData[name]) : Rotation;
        }

        public Rectangle GetRectangle(string name)
        {
            if (FrameData == null || !FrameData.BoxData.TryGetValue(name, out SpriterObject box))
                return Rectangle.Empty;
            return GetWorldBox(box);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            DrawShaded(null, spriteBatch, Color.White);
        }

        public void DrawShaded(List<Effect> effects, SpriteBatch spriteBatch, Color color)
        {
            Color = color;
            BuildDrawInfos(DrawOffset);
            foreach (SpriteDrawInfo info in DrawInfos)
            {
                // os olhos aparecem conforme eyeAlpha
                Color drawColor = info.Name.Contains("olho") ? info.Color * eyeAlpha : info.Color;
                DrawSprite(spriteBatch, info, effects, drawColor);
            }
        }

        protected override void PlaySound(string sound)
        {
            SoundManager.PlaySound(sound, false, ChannelGroupManager.SceneFX);
        }

        internal static void DrawSprite(SpriteBatch spriteBatch, SpriteDrawInfo info, List<Effect> effects, Color color)
        {
            TextureSprite sprite = info.Drawable as TextureSprite;
            if (sprite == null || effects == null || effects.Count == 0)
            {
                info.Drawable.Draw(spriteBatch, info.Pivot, info.Position, info.Scale, info.Rotation, color);
                return;
            }

            Texture2D texture = sprite.texture;
            foreach (Effect effect in effects)
                texture = HeroGame.Self.ExtraBatch.ApplyShader(texture, texture.Bounds, texture.Bounds, Color.White, effect);

            shadedSprite.texture = texture;
            shadedSprite.Draw(spriteBatch, info.Pivot, info.Position, info.Scale, info.Rotation, color);
        }
    }
}
