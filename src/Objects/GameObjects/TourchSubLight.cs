using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using System;
using Microsoft.Xna.Framework;
using static MelneTia.Loader;

namespace MelneTia.Objects.GameObjects
{
	internal class TourchSubLight : Object2D, ILightSource
	{
		// Token: 0x040009D1 RID: 2513
		private float counter;

		// Token: 0x040009D2 RID: 2514
		private float intensity;

		// Token: 0x040009D3 RID: 2515
		private float radius;

		// Token: 0x040009D4 RID: 2516
		private PointLight light = new PointLight();

		// Token: 0x06000875 RID: 2165 RVA: 0x00032D78 File Offset: 0x00030F78
		public TourchSubLight(Torch tourch) : base(null)
		{
			Position = tourch.Position;
			intensity = tourch.intensity;
			radius = 32f;
			ignoresCollision = true;
			collidesWithSolid = false;
		}

		// Token: 0x06000876 RID: 2166 RVA: 0x0003C4FB File Offset: 0x0003A6FB
		public override void Update(GameTime gameTime)
		{
			counter += 0.05f;
			counter %= 30f;
			UpdateLight();
			base.Update(gameTime);
		}

		// Token: 0x06000877 RID: 2167 RVA: 0x00032DE0 File Offset: 0x00030FE0
		public Light GetLight()
		{
			light.Color = new Color(255, 148, 190);
			light.Intensity = intensity + (float) Math.Sin(counter) * 0.05f;
			light.SetScale = radius * 2f;
			light.Enabled = true;
			light.Position = new Vector2(Position.X + 16f, Position.Y + 16f);
			light.ShadowType = Sandbox.Self.shadowtype;
			light.CastsShadows = false;
			return light;
		}

		// Token: 0x06000878 RID: 2168 RVA: 0x00032E9C File Offset: 0x0003109C
		public void UpdateLight()
		{
			if (!Sandbox.Self.EnableLighting)
			{
				return;
			}
			light.Intensity = 0.1f + MathHelper.Clamp(intensity * 0.2f + (float) Math.Sin(counter) * 0.05f, 0f, 1f);

			light.Position = new Vector2(Position.X + 16f, Position.Y + 16f);
		}
	}
}
