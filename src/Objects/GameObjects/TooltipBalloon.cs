using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using static MelneTia.Core.Controller;
using MelneTia.HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MelneTia.Loader;

namespace MelneTia.Objects.GameObjects
{
	// Token: 0x02000138 RID: 312
	internal class TooltipBalloon : Object2D
	{
		// Token: 0x04000951 RID: 2385
		public Object2D attachedObject;

		// Token: 0x04000952 RID: 2386
		public InputRenderer inputRenderer;

		// Token: 0x04000953 RID: 2387
		private Object2D mid;

		// Token: 0x04000954 RID: 2388
		private Object2D left;

		// Token: 0x04000955 RID: 2389
		private Object2D right;

		// Token: 0x04000956 RID: 2390
		private Object2D holdObj;

		// Token: 0x04000957 RID: 2391
		private bool hold;

		// Token: 0x04000958 RID: 2392
		public bool destroy;

		// Token: 0x04000959 RID: 2393
		public Vector2 InputDrawOffset;

		// Token: 0x06000673 RID: 1651 RVA: 0x00032538 File Offset: 0x00030738
		public TooltipBalloon(Object2D attachedObject, KeyAction.Command button, bool hold = false) : base(Loader.LoadTexture("Tooltip/bgDOWN"))
		{
			this.hold = hold;
			this.attachedObject = attachedObject;
			if (this.attachedObject == null)
			{
				this.attachedObject = this;
			}
			inputRenderer = new InputRenderer(button);
			setOrigin(0.5f, 0f);
			mid = new Object2D(Loader.LoadTexture("Tooltip/bgCENTER"));
			mid.setOrigin(0.5f, 1f);
			mid.Width = inputRenderer.GetWidth() + 4;
			left = new Object2D(Loader.LoadTexture("Tooltip/bgLEFT"));
			left.setOrigin(1f, 1f);
			right = new Object2D(Loader.LoadTexture("Tooltip/bgRIGHT"));
			right.setOrigin(0f, 1f);
			if (hold)
			{
				mid.ScaleY = 1.3f;
				left.ScaleY = 1.3f;
				right.ScaleY = 1.3f;
				mid.ScaleX = 1.15f;
				holdObj = new Object2D(Loader.LoadTexture("Tooltip/Hold"));
				alpha = 0f;
			}
			InputDrawOffset = Vector2.Zero;
			InputDrawOffset.X = 2f;
		}

		// Token: 0x06000674 RID: 1652 RVA: 0x00032674 File Offset: 0x00030874
		public override void Update(GameTime gameTime)
		{
			if (kill)
			{
				return;
			}
			Position = attachedObject.collisionBounds.Center.ToVector2() + new Vector2(0f, -38f);
			mid.Position = Position - new Vector2(0f, -2f);
			left.Position = mid.Position - new Vector2(mid.Width / 2f, 0f);
			right.Position = mid.Position + new Vector2(mid.Width / 2f, 0f);
			if (hold)
			{
				holdObj.Position = Position - new Vector2(0f, 25f);
				if (!destroy)
				{
					alpha += 0.05f;
				}
			}
			if (destroy)
			{
				alpha -= 0.05f;
				if (alpha <= 0f)
				{
					kill = true;
				}
			}
			base.Update(gameTime);
		}

		// Token: 0x06000675 RID: 1653 RVA: 0x0002DBD1 File Offset: 0x0002BDD1
		public void Destroy()
		{
			alpha = 1f;
			destroy = true;
		}

		// Token: 0x06000676 RID: 1654 RVA: 0x0002B183 File Offset: 0x00029383
		public override void CalculateCollisionBounds()
		{
		}

		// Token: 0x06000677 RID: 1655 RVA: 0x0003278C File Offset: 0x0003098C
		public override void Draw(SpriteBatch spriteBatch)
		{
			if (kill)
			{
				return;
			}
			if (alpha == 0f)
			{
				return;
			}
			mid.alpha = alpha;
			left.alpha = alpha;
			right.alpha = alpha;
			mid.Draw(spriteBatch);
			left.Draw(spriteBatch);
			right.Draw(spriteBatch);
			inputRenderer.Draw(spriteBatch, alpha, Position - new Vector2(inputRenderer.GetWidth() / 2 + 3 + ((inputRenderer.inputType != InputType.KEYBOARD) ? 0 : 1), 26f) + InputDrawOffset);
			if (hold)
			{
				holdObj.alpha = alpha;
				holdObj.Draw(spriteBatch);
			}
			base.Draw(spriteBatch);
		}
	}
}
