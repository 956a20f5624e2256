using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;
using MelneTia.src.Engine;

namespace MelneTia
{
    public static class ExtensionMethods
    {
        public static void Draw(this SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Color color, float depth)
        {
            Rectangle destination = new Rectangle((int)position.X, (int)position.Y, texture.Width, texture.Height);
            spriteBatch.Draw(texture, destination, null, color, 0f, Vector2.Zero, SpriteEffects.None, depth);
        }

        public static void Draw(this SpriteBatch spriteBatch, Texture2D texture, Rectangle rect, Color color, float depth)
        {
            spriteBatch.Draw(texture, rect, null, color, 0f, Vector2.Zero, SpriteEffects.None, depth);
        }

        private static void VerifyMatrix(Effect effect, Rectangle drawRect)
        {
            if (effect == null) return;

            Matrix projection = Matrix.CreateOrthographicOffCenter(0f, drawRect.Width, drawRect.Height, 0f, 0f, 1f);
            Matrix halfPixelOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0f);

            if (effect.Parameters.Any(parameter => parameter.Name == "MatrixTransform"))
            {
                effect.Parameters["MatrixTransform"].SetValue(halfPixelOffset * projection);
            }
        }

        public static RenderTarget2D ApplyShader(this SpriteBatch extraBatch, Texture2D texture, Rectangle sourceRect, Rectangle drawRect, Color color, Effect shader, RenderTarget2D renderTexture, SamplerState[] samplerStates)
        {
            GraphicsDevice device = HeroGame.Self.GraphicsDevice;
            VerifyMatrix(shader, drawRect);

            RenderTargetBinding[] previousTargets = HeroGame.Self.GraphicsDevice.GetRenderTargets();
            RenderTarget2D target = renderTexture ?? RenderTargetCollector.Instance.RegisterNewRenderTarget(device, drawRect.Width, drawRect.Height);

            device.SetRenderTarget(target);
            device.Clear(Color.Transparent);

            extraBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, samplerStates != null && samplerStates.Length > 0 ? samplerStates[0] : null, null, null, shader, null);
            if (samplerStates != null)
            {
                for (int i = 0; i < samplerStates.Length; i++)
                {
                    HeroGame.Self.GraphicsDevice.SamplerStates[i] = samplerStates[i];
                }
            }
            extraBatch.Draw(texture, new Rectangle(0, 0, drawRect.Width, drawRect.Height), sourceRect, color);
            extraBatch.End();

            device.SetRenderTargets(previousTargets);
            return target;
        }

        public static RenderTarget2D ApplyShader(this SpriteBatch extraBatch, Texture2D texture, Rectangle sourceRect, Rectangle drawRect, Color color, Effect shader, RenderTarget2D renderTexture = null)
        {
            GraphicsDevice device = HeroGame.Self.GraphicsDevice;
            VerifyMatrix(shader, drawRect);

            RenderTargetBinding[] previousTargets = HeroGame.Self.GraphicsDevice.GetRenderTargets();
            RenderTarget2D target = renderTexture ?? RenderTargetCollector.Instance.RegisterNewRenderTarget(device, drawRect.Width, drawRect.Height);

            device.SetRenderTarget(target);
            device.Clear(Color.Transparent);

            extraBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, shader, null);
            extraBatch.Draw(texture, new Rectangle(0, 0, drawRect.Width, drawRect.Height), sourceRect, color);
            extraBatch.End();

            device.SetRenderTargets(previousTargets);
            return target;
        }

        public static void DrawStringCentered(this SpriteBatch spriteBatch, SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            Vector2 size = spriteFont.MeasureString(text);
            Vector2 topLeft = new Vector2((int)(position.X - size.X / 2f), (int)(position.Y - size.Y / 2f));
            spriteBatch.DrawString(spriteFont, text, topLeft, color);
        }

        public static void DrawStringCentered(this SpriteBatch spriteBatch, SpriteFont spriteFont, string text, Vector2 position, float scale, Color color)
        {
            Vector2 origin = spriteFont.MeasureString(text) / 2f;
            spriteBatch.DrawString(spriteFont, text, position, color, 0f, origin, scale, SpriteEffects.None, 0f);
        }

        public static void DrawCentered(this SpriteBatch spriteBatch, Texture2D texture, Vector2 position)
        {
            DrawCentered(spriteBatch, texture, position, Color.White);
        }

        public static void DrawCentered(this SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Color color, float depth = 0f)
        {
            Vector2 origin = new Vector2(texture.Width / 2, texture.Height / 2);
            spriteBatch.Draw(texture, position, null, color, 0f, origin, 1f, SpriteEffects.None, depth);
        }

        public static void Begin(this SpriteBatch spriteBatch, SpriteSortMode spriteSortMode, BlendState blendState, Matrix transform)
        {
            spriteBatch.Begin(spriteSortMode, blendState, null, null, null, null, transform);
        }

        public static void DrawRectangle(this SpriteBatch spriteBatch, Rectangle rect, Color color)
        {
            LineBatch.DrawLine(spriteBatch, color, new Vector2(rect.Left, rect.Top), new Vector2(rect.Left, rect.Bottom));
            LineBatch.DrawLine(spriteBatch, color, new Vector2(rect.Left, rect.Top), new Vector2(rect.Right, rect.Top));
            LineBatch.DrawLine(spriteBatch, color, new Vector2(rect.Right, rect.Bottom), new Vector2(rect.Left, rect.Bottom));
            LineBatch.DrawLine(spriteBatch, color, new Vector2(rect.Right, rect.Bottom), new Vector2(rect.Right, rect.Top));
        }

        public static void DrawRectangle(this Rectangle rect, SpriteBatch spriteBatch, Color color)
        {
            DrawRectangle(spriteBatch, rect, color);
        }

        public static void DrawPoint(this SpriteBatch spriteBatch, Vector2 point, Color color)
        {
            LineBatch.DrawLine(spriteBatch, color, point + new Vector2(-1f, 0f), point + new Vector2(1f, 0f));
            LineBatch.DrawLine(spriteBatch, color, point + new Vector2(0f, -1f), point + new Vector2(0f, 1f));
        }

        public static int intX(this Vector2 vec)
        {
            return (int)vec.X;
        }

        public static int intY(this Vector2 vec)
        {
            return (int)vec.Y;
        }

        public static Point ToPoint(this Vector2 vect)
        {
            return new Point((int)vect.X, (int)vect.Y);
        }

        public static Vector2 Offset(this Vector2 vector, Vector2 offset)
        {
            return vector + offset;
        }

        public static void Offset(this List<Vector2> list, Vector2 offset)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i] = Offset(list[i], offset);
            }
        }

        public static double GetAngle(this Vector2 vector)
        {
            return Math.Atan2(vector.Y, vector.X);
        }

        public static Vector2 Rotate(this Vector2 vector, float degrees)
        {
            return Vector2.Transform(vector, Matrix.CreateRotationZ(MathHelper.ToRadians(degrees)));
        }

        public static Vector2 ToVector2(this Vector3 value)
        {
            return new Vector2(value.X, value.Y);
        }

        public static bool InterceptHeight(this Rectangle rect, Rectangle otherRect)
        {
            return rect.Top < otherRect.Bottom && rect.Bottom > otherRect.Top;
        }

        public static bool InterceptWidth(this Rectangle rect, Rectangle otherRect)
        {
            return rect.Left < otherRect.Right && rect.Right > otherRect.Left;
        }

        public static Rectangle NormalizeRectangle(this Rectangle rect)
        {
            int x, y, width, height;

            if (rect.Width < 0)
            {
                width = -rect.Width;
                x = rect.X - width;
            }
            else
            {
                width = rect.Width;
                x = rect.X;
            }

            if (rect.Height < 0)
            {
                height = -rect.Height;
                y = rect.Y - height;
            }
            else
            {
                height = rect.Height;
                y = rect.Y;
            }

            return new Rectangle(x, y, width, height);
        }

        public static Rectangle CenterOnTopLeft(this Rectangle rect)
        {
            return new Rectangle(rect.Left - rect.Width / 2, rect.Top - rect.Height / 2, rect.Width, rect.Height);
        }

        public static List<Point> GetCorners(this Rectangle rect)
        {
            List<Point> corners = new List<Point>();
            corners.Add(new Point(rect.Left, rect.Top));
            corners.Add(new Point(rect.Left, rect.Center.Y));
            corners.Add(new Point(rect.Left, rect.Bottom));
            corners.Add(new Point(rect.Center.X, rect.Top));
            corners.Add(new Point(rect.Center.X, rect.Bottom));
            corners.Add(new Point(rect.Right, rect.Top));
            corners.Add(new Point(rect.Right, rect.Center.Y));
            corners.Add(new Point(rect.Right, rect.Bottom));
            return corners;
        }

        public static int Area(this Rectangle rect)
        {
            return rect.Width * rect.Height;
        }

        public static Color AddColor(this Color selfColor, Color color)
        {
            return new Color(selfColor.R + color.R, selfColor.G + color.G, selfColor.B + color.B);
        }

        public static Vector2 ToVector2(this Point point)
        {
            return new Vector2(point.X, point.Y);
        }

        public static Rectangle ToRectangle(this Point point)
        {
            return new Rectangle(point.X, point.Y, 1, 1);
        }

        public static T GetRandomElement<T>(this IEnumerable<T> list, Random rand)
        {
            int index = rand.Next(0, list.Count());
            return list.ElementAt(index);
        }

        public static T TakeElement<T>(this List<T> list, int i)
        {
            T element = list[i];
            list.RemoveAt(i);
            return element;
        }

        public static T TakeRandomElement<T>(this List<T> list, Random rand)
        {
            T element = list.GetRandomElement(rand);
            list.Remove(element);
            return element;
        }

        public static void Rotate<T>(this List<T> list, int ammount = 1, bool increasingRight = true)
        {
            if (list.Count == 0) return;

            ammount %= list.Count;

            if (increasingRight)
            {
                for (int i = 0; i < ammount; i++)
                {
                    T last = list.TakeElement(list.Count - 1);
                    list.Insert(0, last);
                }
                return;
            }

            for (int i = 0; i < ammount; i++)
            {
                T first = list.TakeElement(0);
                list.Add(first);
            }
        }

        public static bool ContainsAny(this string s, string[] strings)
        {
            foreach (string candidate in strings)
            {
                if (candidate != "" && s.Contains(candidate)) return true;
            }
            return false;
        }

        public static List<T> Shuffle<T>(this List<T> values, Random rng)
        {
            List<T> shuffled = new List<T>();
            while (values.Count > 0)
            {
                shuffled.Add(values.TakeRandomElement(rng));
            }
            return shuffled;
        }

        public static Point Add(this Point p1, Point p2)
        {
            return new Point(p1.X + p2.X, p1.Y + p2.Y);
        }

        public static int GetSignal(this float num)
        {
            if (num > 0f) return 1;
            if (num < 0f) return -1;
            return 0;
        }

        public static int Clamp(this int i, int min, int max)
        {
            if (i < min) return min;
            if (i > max) return max;
            return i;
        }

        public static int Loop(this int i, int maxValue)
        {
            while (i < 0)
            {
                i += maxValue + 1;
            }
            i %= maxValue + 1;
            return i;
        }

        public static Vector2 StepTowards(this Vector2 initial, Vector2 target, float step)
        {
            Vector2 direction = target - initial;
            direction.Normalize();
            direction.X = Math.Abs(direction.X);
            direction.Y = Math.Abs(direction.Y);

            Vector2 result = initial;
            result.X = StepTowards(result.X, target.X, direction.X * step);
            result.Y = StepTowards(result.Y, target.Y, direction.Y * step);
            return result;
        }

        public static Vector2 Adjust(this Vector2 vec, float speed = 1f)
        {
            if (Controller.KeyDown(Keys.Left)) vec.X -= speed;
            if (Controller.KeyDown(Keys.Right)) vec.X += speed;
            if (Controller.KeyDown(Keys.Up)) vec.Y -= speed;
            if (Controller.KeyDown(Keys.Down)) vec.Y += speed;

            if (Controller.KeyReleased(Keys.Up) || Controller.KeyReleased(Keys.Down))
            {
                Trace.WriteLine(string.Format("Y = {0}", vec.Y));
            }
            if (Controller.KeyReleased(Keys.Left) || Controller.KeyReleased(Keys.Right))
            {
                Trace.WriteLine(string.Format("X = {0}", vec.X));
            }
            return vec;
        }

        public static float StepTowards(this float i, float target, float step)
        {
            float value = i;
            if (value > target)
            {
                value -= step;
                if (value < target) value = target;
            }
            else if (value < target)
            {
                value += step;
                if (value > target) value = target;
            }
            return value;
        }

        public static int StepTowards(this int i, int target, int step)
        {
            int value = i;
            if (value > target)
            {
                value -= step;
                if (value < target) value = target;
            }
            else if (value < target)
            {
                value += step;
                if (value > target) value = target;
            }
            return value;
        }

        public static bool Between(this float i, float min, float max)
        {
            return i <= max && i >= min;
        }

        public static bool Between(this int i, float min, float max)
        {
            return i <= max && i >= min;
        }

        public static int RoundToMultiple(this int i, int multiple)
        {
            return i - i % multiple;
        }

        public static float ClosestToZero(float a, float b)
        {
            if (MathHelper.Distance(a, 0f) > MathHelper.Distance(b, 0f)) return b;
            return a;
        }

        public static int RoundToNearestMultiple(float n, int multiple)
        {
            int value = (int)n;
            int remainder = value % multiple;
            if (remainder >= multiple / 2) return value + (multiple - remainder);
            return value - remainder;
        }

        public static T Dequeueue<T>(this Queue<T> q)
        {
            return q.Dequeue();
        }
    }
}
