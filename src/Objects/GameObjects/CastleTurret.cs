/*
 * A turret that fires a fireball every interval updates, plus the fireball class that carries its
 * own point light. The constructor picks a texture and collision role from the type string. Update
 * counts frames and calls Shoot, which builds a Firebally aimed by type and hands it to the scene.
 * Firebally keeps one PointLight whose position follows its collision box on each update while
 * lighting is on.
 */
namespace MelneTia.Objects.GameObjects
{
    using MelneTia.Core;
    using MelneTia.Engine.Utils;
    using MelneTia.Objects.Enemies;
    using MelneTia.Scenes;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MelneTia.Objects.Projectiles;
    using MelneTia.Engine.Core.Objects;

    internal class CastleTurret : Object2D
    {
        string type;
        int counter, interval;
        public CastleTurret(string type, int interval, int offset) : base(Loader.LoadTexture("Objects/7/"+ type + "Turret", Loader.ContentGroup.LEVEL))
        {
            this.type = type;
            this.interval = interval;
            // Starting the counter at offset shifts the first shot: with interval 120 and offset
            // 100 the first shot comes after 20 updates, so turrets sharing an interval can fire
            // out of step.
            counter = offset;
            setOrigin(0, 0);
            // Only the "ground" turret is solid; every other type is skipped by collision.
            if(type=="ground")
            {
                isSolid = true;
                collidesWithSolid = true;
                setOrigin(0, 0);
                effect = SpriteEffects.FlipHorizontally;
            }
            else
            {
                ignoresCollision = true;
                collidesWithSolid = false;
            }
            SoundManager.CreateSound("Estatua de fogo", "Content/Sound/Level 7/Estatua de fogo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {
            counter++;
            // counter resets to 0 after a shot, so later shots come every interval updates; an
            // interval of 1 or less fires on every update.
            if(counter>=interval)
            {
                Shoot();
                counter=0;
            }
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            // Other types keep their existing bounds, since they ignore collision anyway.
            if(type=="ground")
                collisionBounds = new Rectangle(Position.intX(), Position.intY() + 16, 32, 48);
        }

        void Shoot()
        {
            Vector2 direction = Vector2.Zero, projectilePosition = Vector2.Zero;
            Point offset = Point.Zero;
            float rotation = 0f;
            if (onScreen)
                SoundManager.PlaySceneSoundFX("Estatua de fogo", false);
            switch(type)
            {
                case "ground":
                    direction = new Vector2(4f,0);
                    projectilePosition = Position + new Vector2(34, 23);
                    break;
                case "top":
                    direction = new Vector2(0,4f);
                    projectilePosition = Position + new Vector2(18, 24f);
                    rotation = -MathHelper.PiOver2;
                    offset = new Point(-5, -8);
                    break;
                case "Lwall":
                    direction = new Vector2(-4f,0);
                    projectilePosition = Position + new Vector2(-16f, 16);
                    break;
                // An unknown type fires nothing, though Update still resets the counter.
                default:
                    return;
            }
            AnimatedProjectile projectile = new Firebally(Loader.LoadTexture("Enemies/small_fireball", Loader.ContentGroup.LEVEL), direction, 2, new Point(4, 3))
            {
                Position = projectilePosition
            };
            projectile.animation.AddAnimationC("default2", 16, 10, 2, 5, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            projectile.animation.SetAnimation("default2");
            // Rightward shots are flipped, while "top" shots are instead turned a quarter turn
            // through rotation.
            projectile.animation.flip = direction.X > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            projectile.animation.rotation = rotation;
            projectile.offset = offset;
            projectile.spriteLayer = 1;
            projectile.ignoredTypes.Add(typeof(Enemy));
            Sandbox.Self.AddObject(projectile);
        }
    }

    class Firebally : AnimatedProjectile, ILightSource
    {
        private Penumbra.PointLight light=new Penumbra.PointLight();
        public Firebally(Texture2D t, Vector2 v, int d, Point s) : base(t,v,d,s)
        {
            ignoreCollisionWith.Add(typeof(Firebally));
        }

        public override void Update(GameTime gameTime)
        {
            UpdateLight();
            base.Update(gameTime);
        }

        /// <summary>
        /// Sets every light property on each call and returns the same PointLight instance each
        /// time.
        /// </summary>
        public Penumbra.Light GetLight()
        {
            light.Color = Color.LightGoldenrodYellow;
            light.Intensity = 1;
            light.SetScale = 64;
            light.Enabled = true;
            light.Position = collisionBounds.Center.ToVector2();
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }
        public void UpdateLight()
        {
            // With lighting off, the light's position is left where it was until lighting is
            // enabled again.
            if (!Sandbox.Self.EnableLighting)
                return;
            light.Position = collisionBounds.Center.ToVector2();
        }
    }
}
