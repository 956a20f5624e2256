// Stand-in for SpriterDotNet (SpriterDotNet, .Providers, .MonoGame, .MonoGame.Sprites), as the game's fork uses it:
// reads Spriter .scml files and plays their animations by name (points, boxes, variables, sounds), drawing each key's sprite.
// Written from the game's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriterDotNet.Providers;

namespace SpriterDotNet
{
    public enum SpriterFileType
    {
        Image,
        Sound
    }

    public class Config
    {
    }

    public class Spriter
    {
        public SpriterFolder[] Folders;
        public SpriterEntity[] Entities;
    }

    public class SpriterFolder
    {
        public int Id;
        public string Name;
        public SpriterFile[] Files;
    }

    public class SpriterFile
    {
        public int Id;
        public string Name;
        public SpriterFileType Type;
        public float PivotX, PivotY;
    }

    public class SpriterObjectInfo
    {
        public float Width, Height, PivotX, PivotY;
    }

    public class SpriterVarDef
    {
        public string Name, Default;
    }

    public class SpriterEntity
    {
        public Spriter Spriter;
        public Dictionary<string, SpriterObjectInfo> ObjectInfos = new Dictionary<string, SpriterObjectInfo>();
        public SpriterVarDef[] Variables;
        public SpriterAnimation[] Animations;
    }

    public class SpriterRef
    {
        public int Parent, Timeline, Key, ZIndex;
    }

    public class SpriterMainlineKey
    {
        public float Time;
        public SpriterRef[] BoneRefs, ObjectRefs;
    }

    public class SpriterTimelineKey
    {
        public float Time;
        public int Spin;
        public bool Instant;
        public SpriterObject Object;
    }

    public class SpriterTimeline
    {
        public string Name, ObjectType;
        public SpriterTimelineKey[] Keys;
    }

    public class SpriterVarline
    {
        public int Def;
        public float[] Times;
        public string[] Values;
    }

    public class SpriterAnimation
    {
        public string Name;
        public float Length;
        public bool Looping;
        public SpriterMainlineKey[] MainlineKeys;
        public SpriterTimeline[] Timelines, Soundlines;
        public SpriterVarline[] Varlines;
    }

    // A bone, sprite, point, box or sound key; x/y/angle in Spriter space (y up, degrees counter-clockwise).
    public class SpriterObject
    {
        public string Name;
        public int FolderId = -1, FileId = -1;
        public float X, Y, Angle, ScaleX = 1, ScaleY = 1, PivotX = float.NaN, PivotY = float.NaN, Alpha = 1;

        public SpriterObject Clone()
        {
            return (SpriterObject)MemberwiseClone();
        }

        public void ApplyParent(SpriterObject parent)
        {
            float px = X * parent.ScaleX, py = Y * parent.ScaleY;
            double angle = MathHelper.ToRadians(parent.Angle);
            float sin = (float)Math.Sin(angle), cos = (float)Math.Cos(angle);
            X = px * cos - py * sin + parent.X;
            Y = px * sin + py * cos + parent.Y;
            Angle = parent.ScaleX * parent.ScaleY < 0 ? parent.Angle - Angle : parent.Angle + Angle;
            ScaleX *= parent.ScaleX;
            ScaleY *= parent.ScaleY;
        }

        internal static SpriterObject Lerp(SpriterObject a, SpriterObject b, float f, int spin)
        {
            SpriterObject o = a.Clone();
            float angleB = b.Angle;
            if (spin == 0) angleB = a.Angle;
            else if (spin > 0 && angleB < a.Angle) angleB += 360;
            else if (spin < 0 && angleB > a.Angle) angleB -= 360;
            o.X = MathHelper.Lerp(a.X, b.X, f);
            o.Y = MathHelper.Lerp(a.Y, b.Y, f);
            o.Angle = MathHelper.Lerp(a.Angle, angleB, f);
            o.ScaleX = MathHelper.Lerp(a.ScaleX, b.ScaleX, f);
            o.ScaleY = MathHelper.Lerp(a.ScaleY, b.ScaleY, f);
            o.Alpha = MathHelper.Lerp(a.Alpha, b.Alpha, f);
            return o;
        }
    }

    public class SpriterVarValue
    {
        public string StringValue;
        public float FloatValue;
        public int IntValue;

        public SpriterVarValue(string value)
        {
            StringValue = value;
            float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out FloatValue);
            IntValue = (int)FloatValue;
        }
    }

    public class FrameData
    {
        public readonly List<SpriterObject> SpriteData = new List<SpriterObject>();
        public readonly Dictionary<string, SpriterObject> PointData = new Dictionary<string, SpriterObject>();
        public readonly Dictionary<string, SpriterObject> BoxData = new Dictionary<string, SpriterObject>();
        public readonly Dictionary<string, SpriterVarValue> AnimationVars = new Dictionary<string, SpriterVarValue>();
    }

    public class SpriterReader
    {
        public static readonly SpriterReader Default = new SpriterReader();

        public Spriter Read(string xml)
        {
            XElement root = XDocument.Parse(xml).Root;
            Spriter spriter = new Spriter();
            spriter.Folders = root.Elements("folder").Select(f => new SpriterFolder
            {
                Id = Int(f, "id", 0),
                Name = (string)f.Attribute("name"),
                Files = f.Elements("file").Select(e => new SpriterFile
                {
                    Id = Int(e, "id", 0),
                    Name = (string)e.Attribute("name"),
                    Type = (string)e.Attribute("type") == "sound" ? SpriterFileType.Sound : SpriterFileType.Image,
                    PivotX = Float(e, "pivot_x", 0),
                    PivotY = Float(e, "pivot_y", 1)
                }).ToArray()
            }).ToArray();
            spriter.Entities = root.Elements("entity").Select(e => ReadEntity(e, spriter)).ToArray();
            return spriter;
        }

        private static SpriterEntity ReadEntity(XElement e, Spriter spriter)
        {
            SpriterEntity entity = new SpriterEntity
            {
                Spriter = spriter,
                Variables = e.Element("var_defs")?.Elements("i").Select(v => new SpriterVarDef
                {
                    Name = (string)v.Attribute("name"),
                    Default = (string)v.Attribute("default")
                }).ToArray() ?? new SpriterVarDef[0],
                Animations = e.Elements("animation").Select(ReadAnimation).ToArray()
            };
            foreach (XElement info in e.Elements("obj_info"))
            {
                entity.ObjectInfos[(string)info.Attribute("name")] = new SpriterObjectInfo
                {
                    Width = Float(info, "w", 0),
                    Height = Float(info, "h", 0),
                    PivotX = Float(info, "pivot_x", 0),
                    PivotY = Float(info, "pivot_y", 1)
                };
            }
            return entity;
        }

        private static SpriterAnimation ReadAnimation(XElement a)
        {
            return new SpriterAnimation
            {
                Name = (string)a.Attribute("name"),
                Length = Float(a, "length", 0),
                Looping = (string)a.Attribute("looping") != "false",
                MainlineKeys = a.Element("mainline").Elements("key").Select(k => new SpriterMainlineKey
                {
                    Time = Float(k, "time", 0),
                    BoneRefs = k.Elements("bone_ref").Select(ReadRef).ToArray(),
                    ObjectRefs = k.Elements("object_ref").Select(ReadRef).OrderBy(r => r.ZIndex).ToArray()
                }).ToArray(),
                Timelines = a.Elements("timeline").Select(ReadTimeline).ToArray(),
                Soundlines = a.Elements("soundline").Select(ReadTimeline).ToArray(),
                Varlines = a.Element("meta")?.Elements("varline").Select(v => new SpriterVarline
                {
                    Def = Int(v, "def", 0),
                    Times = v.Elements("key").Select(k => Float(k, "time", 0)).ToArray(),
                    Values = v.Elements("key").Select(k => (string)k.Attribute("val")).ToArray()
                }).ToArray() ?? new SpriterVarline[0]
            };
        }

        private static SpriterRef ReadRef(XElement r)
        {
            return new SpriterRef { Parent = Int(r, "parent", -1), Timeline = Int(r, "timeline", 0), Key = Int(r, "key", 0), ZIndex = Int(r, "z_index", 0) };
        }

        private static SpriterTimeline ReadTimeline(XElement t)
        {
            return new SpriterTimeline
            {
                Name = (string)t.Attribute("name"),
                ObjectType = (string)t.Attribute("object_type") ?? "sprite",
                Keys = t.Elements("key").Select(k =>
                {
                    XElement o = k.Element("object") ?? k.Element("bone");
                    return new SpriterTimelineKey
                    {
                        Time = Float(k, "time", 0),
                        Spin = Int(k, "spin", 1),
                        Instant = (string)k.Attribute("curve_type") == "instant",
                        Object = new SpriterObject
                        {
                            FolderId = Int(o, "folder", -1),
                            FileId = Int(o, "file", -1),
                            X = Float(o, "x", 0),
                            Y = Float(o, "y", 0),
                            Angle = Float(o, "angle", 0),
                            ScaleX = Float(o, "scale_x", 1),
                            ScaleY = Float(o, "scale_y", 1),
                            PivotX = Float(o, "pivot_x", float.NaN),
                            PivotY = Float(o, "pivot_y", float.NaN),
                            Alpha = Float(o, "a", 1)
                        }
                    };
                }).ToArray()
            };
        }

        private static float Float(XElement e, string name, float value)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? value : float.Parse(a.Value, CultureInfo.InvariantCulture);
        }

        private static int Int(XElement e, string name, int value)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? value : int.Parse(a.Value, CultureInfo.InvariantCulture);
        }
    }

    public class Animator<TSprite, TSound>
    {
        public SpriterEntity Entity { get; private set; }
        public SpriterAnimation CurrentAnimation { get; private set; }
        public FrameData FrameData { get; private set; }
        public float Speed = 1;
        public float Time;

        protected DefaultProviderFactory<TSprite, TSound> ProviderFactory;

        private readonly Dictionary<string, SpriterAnimation> animations = new Dictionary<string, SpriterAnimation>();
        private readonly Dictionary<string, Action> startCallbacks = new Dictionary<string, Action>();
        private readonly Dictionary<string, Action> finishCallbacks = new Dictionary<string, Action>();

        public Animator(SpriterEntity entity, DefaultProviderFactory<TSprite, TSound> providerFactory = null)
        {
            Entity = entity;
            ProviderFactory = providerFactory;
            foreach (SpriterAnimation animation in entity.Animations)
                animations[animation.Name] = animation;
        }

        public string Name
        {
            get { return CurrentAnimation?.Name; }
        }

        public float Length
        {
            get { return CurrentAnimation == null ? 0 : CurrentAnimation.Length; }
        }

        public float Progress
        {
            get { return Length > 0 ? Time / Length : 0; }
            set { Time = value * Length; }
        }

        public void AddStartCallback(string animation, Action action)
        {
            startCallbacks.TryGetValue(animation, out Action current);
            startCallbacks[animation] = current + action;
        }

        public void AddFinishCallback(string animation, Action action)
        {
            finishCallbacks.TryGetValue(animation, out Action current);
            finishCallbacks[animation] = current + action;
        }

        public virtual void Play(string name)
        {
            CurrentAnimation = animations[name];
            Time = Speed < 0 ? Length : 0;
            if (Speed >= 0) TriggerSounds(-1, 0);
            ComputeFrame();
            if (startCallbacks.TryGetValue(name, out Action callback))
                callback();
        }

        public virtual void Update(float deltaTime)
        {
            if (CurrentAnimation == null)
                return;

            float length = Length;
            float previous = Time;
            float current = Time + deltaTime * Speed;
            bool finished = false;

            if (current >= length || current < 0)
            {
                if (CurrentAnimation.Looping && length > 0)
                {
                    current %= length;
                    if (current < 0) current += length;
                    finished = true;
                    if (Speed >= 0)
                    {
                        TriggerSounds(previous, length);
                        previous = -1;
                    }
                }
                else
                {
                    current = MathHelper.Clamp(current, 0, length);
                    finished = Speed >= 0 ? previous < length : previous > 0;
                }
            }
            if (Speed >= 0) TriggerSounds(previous, current);

            Time = current;
            if (finished && finishCallbacks.TryGetValue(CurrentAnimation.Name, out Action callback))
                callback();
            ComputeFrame();
        }

        protected virtual TSound GetSound(int folder, int file)
        {
            return ProviderFactory == null ? default(TSound) : ProviderFactory.GetSound(Entity.Spriter, folder, file);
        }

        protected virtual void PlaySound(TSound sound)
        {
        }

        private void TriggerSounds(float from, float to)
        {
            foreach (SpriterTimeline soundline in CurrentAnimation.Soundlines)
                foreach (SpriterTimelineKey key in soundline.Keys)
                    if (key.Time > from && key.Time <= to)
                    {
                        TSound sound = GetSound(key.Object.FolderId, key.Object.FileId);
                        if (sound != null) PlaySound(sound);
                    }
        }

        private void ComputeFrame()
        {
            SpriterAnimation animation = CurrentAnimation;
            if (FrameData == null) FrameData = new FrameData();
            FrameData.SpriteData.Clear();
            FrameData.PointData.Clear();
            FrameData.BoxData.Clear();
            FrameData.AnimationVars.Clear();

            SpriterMainlineKey key = animation.MainlineKeys[0];
            foreach (SpriterMainlineKey k in animation.MainlineKeys)
                if (k.Time <= Time) key = k;

            SpriterObject[] bones = new SpriterObject[key.BoneRefs.Length];
            for (int i = 0; i < bones.Length; i++)
            {
                SpriterRef r = key.BoneRefs[i];
                bones[i] = GetObject(animation, r);
                if (r.Parent >= 0) bones[i].ApplyParent(bones[r.Parent]);
            }

            foreach (SpriterRef r in key.ObjectRefs)
            {
                SpriterObject o = GetObject(animation, r);
                if (r.Parent >= 0) o.ApplyParent(bones[r.Parent]);
                string type = animation.Timelines[r.Timeline].ObjectType;
                if (type == "point")
                {
                    FrameData.PointData[o.Name] = o;
                }
                else if (type == "box")
                {
                    SpriterObjectInfo info = Entity.ObjectInfos[o.Name];
                    if (float.IsNaN(o.PivotX)) o.PivotX = info.PivotX;
                    if (float.IsNaN(o.PivotY)) o.PivotY = info.PivotY;
                    FrameData.BoxData[o.Name] = o;
                }
                else
                {
                    SpriterFile file = Entity.Spriter.Folders[o.FolderId].Files[o.FileId];
                    if (float.IsNaN(o.PivotX)) o.PivotX = file.PivotX;
                    if (float.IsNaN(o.PivotY)) o.PivotY = file.PivotY;
                    FrameData.SpriteData.Add(o);
                }
            }

            foreach (SpriterVarline varline in animation.Varlines)
            {
                SpriterVarDef def = Entity.Variables[varline.Def];
                string value = def.Default;
                for (int i = 0; i < varline.Times.Length; i++)
                    if (varline.Times[i] <= Time) value = varline.Values[i];
                FrameData.AnimationVars[def.Name] = new SpriterVarValue(value);
            }
        }

        private SpriterObject GetObject(SpriterAnimation animation, SpriterRef r)
        {
            SpriterTimeline timeline = animation.Timelines[r.Timeline];
            SpriterTimelineKey a = timeline.Keys[r.Key];
            SpriterObject o;
            if (a.Instant || (r.Key + 1 >= timeline.Keys.Length && !animation.Looping))
            {
                o = a.Object.Clone();
            }
            else
            {
                SpriterTimelineKey b = timeline.Keys[(r.Key + 1) % timeline.Keys.Length];
                float bTime = b.Time > a.Time ? b.Time : b.Time + animation.Length;
                float time = Time < a.Time ? Time + animation.Length : Time;
                float f = bTime > a.Time ? MathHelper.Clamp((time - a.Time) / (bTime - a.Time), 0, 1) : 0;
                o = SpriterObject.Lerp(a.Object, b.Object, f, a.Spin);
            }
            o.Name = timeline.Name;
            return o;
        }
    }
}

namespace SpriterDotNet.Providers
{
    public class DefaultProviderFactory<TSprite, TSound>
    {
        private readonly Dictionary<(Spriter, int, int), TSprite> sprites = new Dictionary<(Spriter, int, int), TSprite>();
        private readonly Dictionary<(Spriter, int, int), TSound> sounds = new Dictionary<(Spriter, int, int), TSound>();

        public DefaultProviderFactory(Config config)
        {
        }

        public void SetSprite(Spriter spriter, SpriterFolder folder, SpriterFile file, TSprite sprite)
        {
            sprites[(spriter, folder.Id, file.Id)] = sprite;
        }

        public void SetSound(Spriter spriter, SpriterFolder folder, SpriterFile file, TSound sound)
        {
            sounds[(spriter, folder.Id, file.Id)] = sound;
        }

        public TSprite GetSprite(Spriter spriter, int folder, int file)
        {
            sprites.TryGetValue((spriter, folder, file), out TSprite sprite);
            return sprite;
        }

        public TSound GetSound(Spriter spriter, int folder, int file)
        {
            sounds.TryGetValue((spriter, folder, file), out TSound sound);
            return sound;
        }
    }
}

namespace SpriterDotNet.MonoGame
{
    public interface ISprite
    {
        // pivot as Spriter gives it: 0..1 from the left and from the bottom
        void Draw(SpriteBatch spriteBatch, Vector2 pivot, Vector2 position, Vector2 scale, float rotation, Color color);
    }

    public class SpriteDrawInfo
    {
        public ISprite Drawable;
        public string Name;
        public Vector2 Pivot, Position, Scale;
        public float Rotation;
        public Color Color;
    }

    public class MonoGameAnimator : Animator<ISprite, string>
    {
        public Vector2 Position;
        public Vector2 Scale = Vector2.One;
        public float Rotation;
        public Color Color = Color.White;
        public readonly List<SpriteDrawInfo> DrawInfos = new List<SpriteDrawInfo>();

        private readonly Stack<SpriteDrawInfo> drawInfoPool;

        public MonoGameAnimator(SpriterEntity entity, DefaultProviderFactory<ISprite, string> providerFactory = null, Stack<SpriteDrawInfo> drawInfoPool = null)
            : base(entity, providerFactory)
        {
            this.drawInfoPool = drawInfoPool ?? new Stack<SpriteDrawInfo>();
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            BuildDrawInfos(Vector2.Zero);
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            BuildDrawInfos(Vector2.Zero);
            foreach (SpriteDrawInfo info in DrawInfos)
                info.Drawable.Draw(spriteBatch, info.Pivot, info.Position, info.Scale, info.Rotation, info.Color);
        }

        protected virtual ISprite GetSprite(int folder, int file)
        {
            return ProviderFactory?.GetSprite(Entity.Spriter, folder, file);
        }

        // The object placed at Position with Scale and Rotation, still in Spriter space.
        protected SpriterObject ToWorld(SpriterObject local, Vector2 offset)
        {
            SpriterObject root = new SpriterObject
            {
                X = Position.X + offset.X,
                Y = -(Position.Y + offset.Y),
                Angle = -MathHelper.ToDegrees(Rotation),
                ScaleX = Scale.X,
                ScaleY = Scale.Y
            };
            SpriterObject world = local.Clone();
            world.ApplyParent(root);
            return world;
        }

        protected Vector2 GetWorldPosition(SpriterObject local)
        {
            SpriterObject world = ToWorld(local, Vector2.Zero);
            return new Vector2(world.X, -world.Y);
        }

        protected float GetWorldRotation(SpriterObject local)
        {
            return -MathHelper.ToRadians(ToWorld(local, Vector2.Zero).Angle);
        }

        protected Rectangle GetWorldBox(SpriterObject box)
        {
            SpriterObjectInfo info = Entity.ObjectInfos[box.Name];
            SpriterObject world = ToWorld(box, Vector2.Zero);
            double angle = MathHelper.ToRadians(world.Angle);
            float sin = (float)Math.Sin(angle), cos = (float)Math.Cos(angle);
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                float x = ((i & 1) - world.PivotX) * info.Width * world.ScaleX;
                float y = ((i >> 1) - world.PivotY) * info.Height * world.ScaleY;
                float screenX = world.X + x * cos - y * sin;
                float screenY = -(world.Y + x * sin + y * cos);
                minX = Math.Min(minX, screenX);
                maxX = Math.Max(maxX, screenX);
                minY = Math.Min(minY, screenY);
                maxY = Math.Max(maxY, screenY);
            }
            return new Rectangle((int)Math.Round(minX), (int)Math.Round(minY), (int)Math.Round(maxX - minX), (int)Math.Round(maxY - minY));
        }

        protected void BuildDrawInfos(Vector2 offset)
        {
            foreach (SpriteDrawInfo old in DrawInfos)
                drawInfoPool.Push(old);
            DrawInfos.Clear();
            if (FrameData == null)
                return;

            foreach (SpriterObject local in FrameData.SpriteData)
            {
                ISprite sprite = GetSprite(local.FolderId, local.FileId);
                if (sprite == null)
                    continue;
                SpriterObject world = ToWorld(local, offset);
                SpriteDrawInfo info = drawInfoPool.Count > 0 ? drawInfoPool.Pop() : new SpriteDrawInfo();
                info.Drawable = sprite;
                info.Name = local.Name;
                info.Pivot = new Vector2(world.PivotX, world.PivotY);
                info.Position = new Vector2(world.X, -world.Y);
                info.Scale = new Vector2(world.ScaleX, world.ScaleY);
                info.Rotation = -MathHelper.ToRadians(world.Angle);
                info.Color = Color * world.Alpha;
                DrawInfos.Add(info);
            }
        }
    }
}

namespace SpriterDotNet.MonoGame.Sprites
{
    public class TextureSprite : ISprite
    {
        public Texture2D texture;

        public TextureSprite(Texture2D texture)
        {
            this.texture = texture;
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 pivot, Vector2 position, Vector2 scale, float rotation, Color color)
        {
            SpriteEffects effects = SpriteEffects.None;
            Vector2 origin = new Vector2(pivot.X * texture.Width, (1 - pivot.Y) * texture.Height);
            if (scale.X < 0)
            {
                effects |= SpriteEffects.FlipHorizontally;
                origin.X = texture.Width - origin.X;
                scale.X = -scale.X;
            }
            if (scale.Y < 0)
            {
                effects |= SpriteEffects.FlipVertically;
                origin.Y = texture.Height - origin.Y;
                scale.Y = -scale.Y;
            }
            spriteBatch.Draw(texture, position, null, color, rotation, origin, scale, effects, 0f);
        }
    }
}
