/*
 * Runs a petal snowfall around the camera. It owns one PetalBlizzardGenerator that spawns into
 * particle layer 0, and CalculateCollisionBounds moves its spawn strip above the view. Initialize
 * seeds the visible area with petals so the effect doesn't start empty. Each Update refreshes the
 * generator's speed ranges from _direction, ticks the generator and drops dead petals from
 * _particles. Draw does nothing because the particle layers draw the petals.
 */
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class PetalBlizzardManager : Object2D
    {
        
        PetalBlizzardGenerator _blizzardTop;

        public Texture2D _texture;

        Vector2 _direction;

        public List<PetalParticle> _particles = new List<PetalParticle>();
        int _spawnInterval;

        public PetalBlizzardManager(int spawnInterval) : base(null)
        {
            spriteLayer = 4;
            _texture = LoadTextures();
            List<Texture2D> texList = new List<Texture2D>();
            texList.Add(_texture);
            _blizzardTop = new PetalBlizzardGenerator(this, Rectangle.Empty, texList);
            _blizzardTop.SetLayers(new[] { 0 });

            // Zero falls back to 300; Initialize divides 1200 by this value.
            if (spawnInterval == 0) spawnInterval = 300;

            _blizzardTop.alphaDecayVariation = new Vector2(0.004f,0.005f);
            _blizzardTop.initialAngle = new Vector2(0, 360); ;
            _blizzardTop.rotationVariation = new Vector2(-2f, 2f); ;
            _blizzardTop.spawnInterval = spawnInterval;
            _blizzardTop.particlesPerCycle = 1;
            _blizzardTop.initialVelocityVariation = new Vector2(0.3f, 0.3f);
            _spawnInterval = spawnInterval;

            _blizzardTop.followCamera = false;
            collidesWithSolid = false;
            ignoresCollision = true;
        }

        public override void Initialize()
        {
            _direction = new Vector2(-0.1f, 1.15f);

            // Seeds 1200 / interval petals by integer division, so 4 at 300; an interval above
            // 1200 seeds none.
            for (int i = 0; i < 1200 / _spawnInterval; i++)
            {
                // Random spot in a 700x360 region whose corner is 320 px left of and 100 px above
                // the camera position.
                Vector2 position = Sandbox.Self.cameraPosition + new Vector2(RNG.NextInt(0, 700), RNG.NextInt(0, 360)) - new Vector2(320f,100f );
                PetalParticle p = new PetalParticle(_texture, position);

                // Speeds within ±0.2 of _direction, giving X from -0.3 to 0.1 and Y from 0.95 to
                // 1.35, before AddParticle rescales them.
                p.velocity = new Vector2(RNG.NextFloat(new Vector2(_direction.X - 0.2f, _direction.X + 0.2f)),
                    RNG.NextFloat(new Vector2(_direction.Y - 0.2f, _direction.Y + 0.2f)));
                p.alpha = RNG.NextFloat(0.8f, 1f);
                p.scale = 1f;
                p.angle = RNG.NextFloat(MathHelper.ToRadians(0), MathHelper.ToRadians(360));
                p.acceleration = Vector2.Zero;
                p.spriteEffect = RNG.NextBool(0.5f) ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
                p.color = RNG.NextBool(0.5f) ? Color.White : Color.DarkOliveGreen;
                p.rotation = RNG.NextFloat(MathHelper.ToRadians(-2), MathHelper.ToRadians(2));
                p.scaleVariation = 0f;
                p.alphaDecay = 0f;
                _blizzardTop.AddParticle(p);
            }

            base.Initialize();
        }


        public override void CalculateCollisionBounds()
        {
            var camera = Sandbox.Self.camera.GetCameraBounds();
            // The spawn strip is 64 px tall, directly above the view, and 256 px wider on each
            // side. A view of (100, 50, 640, 360) gives (-156, -14, 1152, 64).
            _blizzardTop.particleArea = new Rectangle(camera.Left-256, camera.Top - 64, camera.Width + 512, 64);
        }


        public override void Update(GameTime gameTime)
        {
            // In world 6 stage 1 the manager's own alpha is zeroed every frame.
            if (Sandbox.Self.currentWorld == 6 && Sandbox.Self.currentStage == 1)
            {
                alpha = 0f;
            } 


            _blizzardTop.initialXSpeed = new Vector2(_direction.X - 0.2f, _direction.X + 0.2f);
            _blizzardTop.initialYSpeed = new Vector2(_direction.Y - 0.2f, _direction.Y + 0.2f);
            _blizzardTop.Update(gameTime);

            // The loop runs backwards so RemoveAt doesn't skip the element after a removed one.
            for (int i = _particles.Count - 1; i >= 0; i--)
            {
                if (_particles[i].IsKill()) _particles.RemoveAt(i);
            }
            base.Update(gameTime);
        }

        private Texture2D LoadTextures()
        {
            return Loader.LoadTexture("Particles/leaf1",Loader.ContentGroup.LEVEL);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
        }


    }
}
