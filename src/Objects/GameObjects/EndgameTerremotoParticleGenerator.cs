/*
 * Produces a falling-rock particle effect over a given rectangle once Enable is called. While
 * enabled, every third update adds a particle at a random point in the area, with a random atlas
 * texture and rotation. Each update then ages, accelerates and moves all live particles, and
 * removes any whose lifetime has run out. Source rectangles for the single atlas texture are
 * looked up by name in a companion text file.
 */
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
 
namespace MelneTia.Objects.GameObjects
{
    public class EndgameTerremotoParticleGenerator : Object2D
    {
		private Rectangle _generationArea;
		private bool _enabled = false;
		private List<ParticleDef> _particles = new List<ParticleDef>();
		private Rectangle[] _sourceRectangles;
		private int _particleCreationTimer;
		private Texture2D _texture;

		public EndgameTerremotoParticleGenerator(Rectangle area) : base(null)
        {
			int numTextures = 10;
			TextureReader texReader = new TextureReader("./Content/Levels/10/Objects/pedras.txt", true);
			_texture = Loader.LoadTexture("Levels/10/Objects/pedras", Loader.ContentGroup.LEVEL);
			_sourceRectangles = new Rectangle[numTextures];
			const string rectName = "pedrasteca";
			for (int i = 0; i < numTextures; i++)
				_sourceRectangles[i] = texReader.GetTxCoords(rectName + i.ToString());
			spriteLayer--;
			_generationArea = area;
		}

		public override void Update(GameTime gameTime)
		{
			if (!_enabled)
				return;
			UpdateParticleCreation();
			UpdateParticles();
		}

		private void UpdateParticleCreation()
		{
			// Post-decrement: after a creation the timer is 2, so two updates return and the third
			// creates. The timer starts at 0, so the first enabled update creates a particle.
			if (_particleCreationTimer-- > 0) 
				return;
			_particleCreationTimer = 2;
			_particles.Add(new ParticleDef
			{
				Position = RNG.NextVector2(_generationArea),
				Velocity = Physics.gravity,
				Rotation = RNG.NextFloat(0.0f, 2f * MathHelper.Pi),
				TexID = RNG.NextInt(0, 10),
				LifeTime = 120,
				RotationAdd = RNG.NextFloat(-0.1f, 0.1f),
			});
		}

		private void UpdateParticles()
		{
			for(int i = 0; i < _particles.Count; i++) 
			{
				ParticleDef particle = _particles[i];
				// LifeTime is tested before decrementing, so a particle with 120 moves for 120
				// updates and is removed on the 121st. The index steps back after RemoveAt so the
				// element shifted into slot i is not skipped.
				if (particle.LifeTime-- <= 0)
				{
					_particles.RemoveAt(i);
					i--;
					continue;
				}
				// Velocity starts at gravity and gains 0.3 times gravity per update.
				particle.Velocity += Physics.gravity * 0.3f;
				particle.Position += particle.Velocity;
				// ParticleDef is a struct, so the modified copy must be written back or every
				// change is lost.
				_particles[i] = particle;
			}
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			foreach (ParticleDef particle in _particles)
			{
				Rectangle sourceRectangle = _sourceRectangles[particle.TexID];
				spriteBatch.Draw(_texture, particle.Position, sourceRectangle, Color.White, particle.Rotation, new Vector2(sourceRectangle.Width / 2f, sourceRectangle.Height / 2f), Vector2.One, SpriteEffects.None, 0.5f);
			}
		}

		public void Enable() => _enabled = true;

		private struct ParticleDef
		{
			public int TexID;
			public Vector2 Position;
			public Vector2 Velocity;
			public float Rotation;
			public float RotationAdd;
			public int LifeTime;
		}
    }

}
