using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriterDotNet;
using SpriterDotNet.MonoGame;

namespace OldSpriterImplementation.Monogame
{
    public class ShadedAnimator : MonogameSpriterAnimator
    {
        public ShadedAnimator(string scmlPath, string contentFolder, int entity = 0)
            : base(scmlPath, contentFolder, entity)
        {
        }

        // avança a animação e desenha, passando cada sprite pelos efeitos
        public void Draw(List<Effect> effects, float elapsed, SpriteBatch spriteBatch)
        {
            Update(elapsed);
            Color = Color.White * Alpha;
            BuildDrawInfos(Vector2.Zero);
            foreach (SpriteDrawInfo info in DrawInfos)
                ShadedMonoGameAnimator.DrawSprite(spriteBatch, info, effects, info.Color);
        }

        public void Draw(float elapsed, SpriteBatch spriteBatch)
        {
            Draw(null, elapsed, spriteBatch);
        }

        public Vector2? GetPoint(string name)
        {
            if (FrameData == null || !FrameData.PointData.TryGetValue(name, out SpriterObject point))
                return null;
            return GetWorldPosition(point);
        }

        // pontos cujo nome começa com o prefixo, relativos a CharLocation
        public List<Vector2> GetPoints(string prefix)
        {
            List<Vector2> points = new List<Vector2>();
            if (FrameData == null)
                return points;
            foreach (KeyValuePair<string, SpriterObject> point in FrameData.PointData)
                if (point.Key.StartsWith(prefix))
                    points.Add(GetWorldPosition(point.Value) - CharLocation);
            return points;
        }

        public Rectangle? GetRectangle(string name)
        {
            if (FrameData == null || !FrameData.BoxData.TryGetValue(name, out SpriterObject box))
                return null;
            return GetWorldBox(box);
        }

        // caixas cujo nome começa com o prefixo; devolve quantas couberam em rectangles
        public int GetRectangles(string prefix, Rectangle[] rectangles)
        {
            int count = 0;
            if (FrameData == null)
                return 0;
            foreach (KeyValuePair<string, SpriterObject> box in FrameData.BoxData)
                if (count < rectangles.Length && box.Key.StartsWith(prefix))
                    rectangles[count++] = GetWorldBox(box.Value);
            return count;
        }
    }
}
