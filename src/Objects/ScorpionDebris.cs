/*
 * Falling debris that breaks apart on contact. A hero takes 2 damage unless the shield blocks it;
 * a shield block, a solid object, or a solid or semi-solid tile makes it shatter. Shattering flags
 * removal and, at a low enough position, emits one particle for each cell of the texture cut into
 * a 6 by 3 grid.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using MelneTia.Engine.Utils;

namespace MelneTia.Objects
{
	class ScorpionDebris : DynamicObject
	{
		private List<Rectangle> shatterTexturesSources;
		
		public ScorpionDebris(Texture2D texture) 
			: base(texture)
		{			
			// A 6 by 3 cut gives 18 source rectangles, so one shatter emits 18 particles.
			shatterTexturesSources = JewUtils.ShatterSource(texture, 6, 3);
			spriteLayer = 1;
		}
				
		public override void OnCollide(Object2D otherObject)
		{
			if (otherObject is Hero)
			{
                Hero hero = (Hero)otherObject;
				if (hero.BlockedByShield(collisionBounds))
				{
					Shatter();
				}
				else
				{
					hero.Hurt(2, collisionBounds);
				}
			}
			if (otherObject.isSolid)
			{
				Shatter();
			}
			base.OnCollide(otherObject);
		}

		public override void OnCollide(Tile tile)
		{
			if (tile.solid || tile.semiSolid)
			{
				Shatter();
			}
			base.OnCollide(tile);
		}
		
		private void Shatter()
		{
			// The kill check makes Shatter act once even when several collisions arrive in the
			// same update.
			if (kill) return;
			kill = true;
			// With Position.Y under 234 the debris is removed without any particles.
			if (Position.Y >= 234f)
			{
				foreach (Rectangle texSource in shatterTexturesSources)
				{
					Vector2 xy = RNG.NextVector2(collisionBounds);
					var particle = new MelneTia.Engine.Core.Particles.Particle(texture, xy)
					{
						velocity = new Vector2(RNG.NextFloat(-1.5f, 1.5f), RNG.NextFloat(-2f, -1f)),
						acceleration = new Vector2(0f, 0.1f),
						alphaDecay = 0.025f,
						alpha = 1f,
						rotation = RNG.NextFloat(-0.2f, 0.2f),
						origin = new Vector2(0.5f, 0.5f)
					};
					particle.ChangeSourceRect(texSource);
					Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
				}
			}
		}
	}
}
