/*
 * Spawns four missiles from the boss's position, one every 20 frames, with delays of 0, 45, 90 and
 * 135 so they launch in turn. Each frame it adds 3 to spinAngle and sets each live missile's
 * parking point 80 pixels from the hero, or from the boss's AttackTarget, with the four points 90
 * apart. After spawning ends, it removes itself once no missile is left alive.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects
{
	internal class MagicMissileRing : Object2D
	{
		private SorcererBoss bossRef;

		public MagicMissile[] missiles = new MagicMissile[4];

		private int spawnCounter;

		private int missileCount;

		private float spinAngle;

		public MagicMissileRing(SorcererBoss boss)
			: base(null)
		{
			bossRef = boss;
			SoundManager.CreateSound("mm_shot", "Content/Enemies/bossSorcerer/Feiticeiro Missiles disparo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
		}

		public override void Update(GameTime gameTime)
		{
			// The counter hits 20, 40, 60 and 80 here, filling slots 0 to 3 exactly; once it
			// reaches 81, spawning stops and the cleanup check begins.
			if (spawnCounter <= 80)
			{
				spawnCounter++;
				if (spawnCounter % 20 == 0)
				{
					SoundManager.PlaySceneSoundFX("mm_shot").setVolume(0.9f);
					MagicMissile magicMissile = new MagicMissile(bossRef.AttackTarget);
					magicMissile.Position = bossRef.Position;
					magicMissile.delay = 45 * missileCount;
					missiles[missileCount] = magicMissile;
					magicMissile.ScaleX = (magicMissile.ScaleY = 2f);
					missileCount++;
					Sandbox.Self.AddObject(magicMissile);
				}
			}
			spinAngle += 3f;
			Vector2 vector = (bossRef.AttackTarget == null) ? Sandbox.Self.hero.collisionBounds.Center.ToVector2() : bossRef.AttackTarget.collisionBounds.Center.ToVector2();
			for (int i = 0; i < 4; i++)
			{
				if (missiles[i] != null && !missiles[i].kill)
				{
					Vector2 vector2 = new Vector2(80f, 0f);
					vector2 = ExtensionMethods.Rotate(vector2, spinAngle + 90 * i);
					missiles[i].targetPosition = vector + vector2;
				}
			}
			if (spawnCounter > 80)
			{
				bool flag = false;
				for (int j = 0; j < 4; j++)
				{
					if (missiles[j] != null && !missiles[j].kill)
					{
						flag = true;
					}
				}
				if (!flag)
				{
					kill = true;
				}
			}
			base.Update(gameTime);
		}
	}
}
