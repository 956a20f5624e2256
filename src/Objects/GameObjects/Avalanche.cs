using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
using posXNA = Microsoft.Xna.Framework;
using posNormal = System.Drawing;
using System.Xml.Linq;
using MelneTia.Engine.Core.Particles;

namespace MelneTia.Objects.GameObjects
{
    class Avalanche : Object2D
    {
        string pathwayName;
        int X = 191, Y = 144;
        Pathway pathway;
        List<Vector2> points;
        List<Particle> particleList;
        public Object2D dummy;
        Vector2 dummyOffset;
        FMOD.Channel eqChannel;
        float secondRotation = 316;
        int counter;
        Color snowColor = new Color(199, 213, 214);
        public Avalanche(string pathway, Vector2 position)
            : base(Loader.LoadTexture("Objects/avalanche", Loader.ContentGroup.LEVEL))
        {
            Position = position + new Vector2(texture.Width / 2, texture.Height / 2);
            pathwayName = pathway;
            collidesWithSolid = false;
            isSolid = false;
            spriteLayer = 4;
            dummy = new Object2D(null);
            particleList = new List<Particle>();
            SoundManager.CreateSound("Avalanche", "Content/Sound/Level 6/Avalanche.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            eqChannel = SoundManager.PlaySceneSoundFX("Avalanche");
            eqChannel.setVolume(0);
        }
        ~Avalanche()
        {
            try
            { eqChannel.stop(); }
            catch { }
        }
        public override void Initialize()
        {
            pathway = Sandbox.Self.GetObjectByName<Pathway>(pathwayName);
            points = pathway.PointList;
            points.Offset( -new Vector2(480, -180));
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            Rotation += 0.8f;
            secondRotation += 0.8f;
            Position.X += 2;
            if (Position.X < points.Last().X)
            {
                Sandbox.Self.cameraManager.ShakeCamera(5, 1, false, false);
                Position.Y = GetPoint(Position.X).Y;
                float v = 0;eqChannel.getVolume(out v);
                v = v.StepTowards(1, 0.01f);
                eqChannel.setVolume(v);
            }
            else
            {
                float v = 0; eqChannel.getVolume(out v);
                v = v.StepTowards(0, 0.01f);
                eqChannel.setVolume(v);
                Position.Y += 2;
                dummyOffset.Y -= 2;
                alpha -= 0.0025f;
                if (alpha <= 0.5f)
                {
                    kill = true;
                    eqChannel.stop();
                    Sandbox.Self.cameraManager.linkedObject = Sandbox.Self.hero;
                }

            }
            dummy.Position = Position + new Vector2(620, -145) + dummyOffset;
            VerifyParticles();
            for (int i = particleList.Count - 1; i >= 0; i--)
            {
                particleList[i].Update();
                if (particleList[i].IsKill())
                { particleList.RemoveAt(i); }
            }
            base.Update(gameTime);
        }

        void VerifyParticles()
        {
            for (int i = 0; i < 12; i++)
            { GenerateSnowFlake(); }
            counter++;
            if (counter % 2 == 0)
            {
                GenerateBigFuckingParticle();
            }
        }
        void GenerateSnowFlake()
        {
            int l = RNG.NextInt(0, 3);
            Vector2 pos = RNG.RandomPointInRadius(470, 280, 400f);
            Particle p = new Particle(Loader.LoadTexture("Particles/Snow/snow" + RNG.NextInt(1, 10).ToString(), Loader.ContentGroup.LEVEL), pos);
            p.velocity = RNG.NextVector2(3.5f, 6f, -1.5f, 1.5f);
            p.color = Color.Snow;
            p.acceleration.Y = 0.1f;
            p.acceleration.X = -0.05f;
            p.rotation = RNG.NextFloat(-0.5f, 0.5f);
            p.alphaDecay = 0.025f;
            switch (l)
            {
                case 0:
                    p.position += Position + new Vector2(-90, 0);
                    Sandbox.Self.particleLayers[4].AddSimpleParticle(p); break;
                case 1:
                    p.position += Position;
                    particleList.Add(p); break;
                case 2:
                default:
                    p.position += Position + new Vector2(X, Y);
                    Sandbox.Self.particleLayers[3].AddSimpleParticle(p); break;
            }
        }
        void GenerateBigFuckingParticle()
        {
            int l = RNG.NextInt(0, 3);
            Vector2 pos = RNG.RandomPointInRadius(470, 280, 400f);
            Particle p = new Particle(Loader.LoadTexture("Particles/Snow/snow" + RNG.NextInt(11, 16).ToString(), Loader.ContentGroup.LEVEL), pos);
            p.velocity = RNG.NextVector2(3f, 5f, -1.5f, 1.5f);
            p.velocity.X += 1.5f;
            p.color = Color.GhostWhite;
            p.acceleration.Y = 0.1f;
            p.rotation = RNG.NextFloat(-0.5f, 0.5f);
            p.alphaDecay = 0.01f;
            switch (l)
            {
                case 0:
                    p.position += Position + new Vector2(-90, 0);
                    Sandbox.Self.particleLayers[4].AddSimpleParticle(p); break;
                case 1:
                    p.position += Position;
                    particleList.Add(p); break;
                case 2:
                default:
                    p.position += Position + new Vector2(X, Y);
                    Sandbox.Self.particleLayers[3].AddSimpleParticle(p); break;
            }
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle((int)Sandbox.Self.camera.GetCameraBounds().Left -24, (int)Sandbox.Self.camera.GetCameraBounds().Top, 64, (int)Sandbox.Self.camera.GetCameraBounds().Height);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                (otherObject as Hero).Hurt(9001, collisionBounds, true, true);
            }
            base.OnCollide(otherObject);
        }

        private Point GetPoint(float x)
        {
            Vector2 A, B;
            Vector2 point = Vector2.Zero;
            point.X = x;
            A = B = Vector2.Zero;
            for (int i = 0; i < points.Count - 1; i++)
            {
                if (x >= points[i].X && x <= points[i + 1].X || x <= points[i].X && x >= points[i + 1].X)
                {
                    A = points[i];
                    B = points[i + 1];
                    point.Y = (((B.Y - A.Y) * (x - A.X) / (B.X - A.X)) + A.Y);
                    break;
                }
            }
            return point.ToPoint();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, new Vector2((int)Position.X + X, (int)Position.Y + Y), sourceRectangle, Color.Multiply(color, alpha), MathHelper.ToRadians(secondRotation), Origin, _scale, effect, depth);
            for (int i = 0; i < particleList.Count; i++)
            {
                particleList[i].Draw(spriteBatch);
            }
            base.Draw(spriteBatch);
        }
    }
}
