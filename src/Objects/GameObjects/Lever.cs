/*
 * Turns a named switch on when struck by a boomerang or a sword and plays a dropping animation;
 * nothing in this class ever sets the switch back to false.
 */
using MelneTia.Core;
using MelneTia.Engine.Utils;
using MelneTia.Objects.Projectiles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace MelneTia.Objects.GameObjects
{
	internal class Lever : AnimatedObject, ISwordable
	{
		public Switch targetSwitch;
		public Lever(string targetSwitch, bool facingLeft) : base(Loader.LoadTexture("Objects/lever", Loader.ContentGroup.LEVEL))
		{
			this.collidesWithSolid = false;
			this.isSolid = false;
			this.animation.AddAnimationC("idle", 32, 32, 1, 32, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
			this.animation.AddAnimationC("drop", 32, 32, 3, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
			this.animation.SetAnimation("idle", false);
			if (facingLeft)
			{
				this.animation.flip = SpriteEffects.FlipHorizontally;
			}
			this.crossbowLock = true;
			SoundManager.CreateSound("Metal switch", "Content/Sound/Level 7/Metal switch.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			this.targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);
		}
		public override void OnCollide(Object2D otherObject)
		{
			// Only the first boomerang hit while the switch is still off has any effect, and only
			// this path plays the sound.
			if (otherObject is BoomerangProjectile && !this.targetSwitch.value)
			{
				this.targetSwitch.value = true;
				this.animation.SetAnimation("drop", false);
				SoundManager.PlaySceneSoundFX("Metal switch", false);
			}
			base.OnCollide(otherObject);
		}
		public override void CalculateCollisionBounds()
		{
			// A fixed 24x24 box at the top-left of Position, whichever way the lever faces.
			this.collisionBounds = new Rectangle((int)this.Position.X, (int)this.Position.Y, 24, 24);
		}
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}
		public override void Draw(SpriteBatch spriteBatch)
		{
			this.animation.Draw(spriteBatch, this.Position);
		}
		/// <summary>
		/// A sword hit sets the switch and restarts the drop animation every time, without checking
		/// the switch and without sound.
		/// </summary>
		public void HitBySword()
		{
			this.targetSwitch.value = true;
			this.animation.SetAnimation("drop", false);
		}
	}
}
