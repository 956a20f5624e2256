/*
 * Dragon fireball projectile built on SnakeFireball: it plays a looping fire animation and a
 * launch sound. When destroyed it shakes the camera, vibrates the controller and leaves a
 * DestroyAnim at its position. DestroyAnim is a non-solid, one-shot explosion animation that
 * removes itself when its frames end.
 */
using Microsoft.Xna.Framework;
using MelneTia.Objects.Projectiles;

namespace MelneTia.Objects
{
	class DragonFireball : SnakeFireball
	{
		public DragonFireball(Vector2 velocity) : base(velocity, 2, "Particles/fireball")
		{
			size = new Point(32, 32);
			animation = new Core.Animation(Loader.LoadTexture("Enemies/bossDragon/dragon_fb", Loader.ContentGroup.LEVEL));
			animation.AddAnimationC("fire", 56, 56, 8, 6, Core.Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
			// Both one-shot animations set kill when they finish, so switching to either one ends
			// the fireball once its frames have played.
			animation.AddAnimationC("dissipando", 56, 56, 8, 6, Core.Animation.LoopType.LoopOnce, 0, 0, 0, 0, () => { kill = true; });
			animation.AddAnimationC("boom", 56,56,1,1, Core.Animation.LoopType.LoopOnce, 0, 0, 0, 0, () => { kill = true; });
			animation.SetAnimation("fire", false);
			SoundManager.CreateSound("dgr_fireball", "Content/Enemies/bossDragon/Dragao Red crystal Fireball.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.PlaySceneSoundFX("dgr_fireball", false).setVolume(0.8f);
		}
		public override void CalculateCollisionBounds()
		{
			base.CalculateCollisionBounds();
		}
		public override void OnDestroy()
		{
			Scenes.Sandbox.Self.cameraManager.ShakeCamera(6, 1, false, false);
			Core.Controller.VibrateController(9f);
			Scenes.Sandbox.Self.AddObject(new DestroyAnim() { Position = Position });
		}
	}

	class DestroyAnim : AnimatedObject
	{
		public DestroyAnim() : base(Loader.LoadTexture("Enemies/bossDragon/dragon_fb_boom", Loader.ContentGroup.LEVEL))
		{
			animation.AddAnimationC("destroy", 97, 97, 7, 3, Core.Animation.LoopType.LoopOnce, 0, 0, 0, 0, () => { kill = true; });
			animation.SetAnimation("destroy", false);
			isSolid = false;
			collidesWithSolid = false;
		}
		/// <summary>
		/// Empty, so this method never updates collision bounds for the explosion.
		/// </summary>
		public override void CalculateCollisionBounds()
		{

		}
	}
}
