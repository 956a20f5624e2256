/*
 * A boss projectile that bounces off a ceiling line, detonates once it passes below a ground line,
 * and leaves a fading particle trail as it flies. Update checks these bounds, then adds a trail
 * particle, then runs the base update. Detonate spawns a one-shot splash animation before the base
 * detonation runs.
 */
using static MelneTia.Core.Animation;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects
{
    class GatoProjectile : Projectile
    {
        uint cealing;
        uint ground;
        /// <summary>
        /// Speed depends on type: type 4 moves at 9 times the direction, every other type at 12.
        /// The type number also selects the texture file.
        /// </summary>
        public GatoProjectile(Vector2 positiom, int type, Vector2 direction, uint cealing, uint ground) : base(direction * (type != 4 ? 12 : 9), 3, Loader.LoadTexture("Enemies/DLC_MORTOS/bossGatoJackson/projeteis/" + type.ToString(), Loader.ContentGroup.LEVEL), Vector2.One.ToPoint())
        {
            Position = positiom;
            explodeOnHeroCollision = false;
            this.cealing = cealing;
            this.ground = ground;
                
        }
        public override void Update(GameTime gameTime)
        {
            // The ceiling and ground limits apply only while explodeOnCollide is false.
            if(!explodeOnCollide)
            {
                if (Position.Y <= cealing)
                {
                    // Snapping to the ceiling before flipping the velocity keeps it from staying
                    // past the line and flipping back again on the next frame.
                    Position.Y = cealing;
                    velocity.Y *= -1;
                }
                else if(Position.Y > ground)
                {
                    Detonate();
                }
            }
            Rotation += 0.06f;
            Particle p = new Particle(texture, Position);
            // Rotation is treated as degrees here and converted to radians for the particle.
            p.rotation = MathHelper.ToRadians(Rotation);
            p.alphaDecay = 0.09f;
            p.spriteEffect = effect;
            Sandbox.Self.particleLayers[2].AddSimpleParticle(p);
            base.Update(gameTime);
        }
        public override void OnCollideShield(Hero hero)
        {
            kill = true;
            base.OnCollideShield(hero);
        }
        public override void Detonate()
        {
            CreateCounterParticle();
            base.Detonate();
        }
        void CreateCounterParticle()
        {
            Vector2 position = collisionBounds.Center.ToVector2();
            float angle = (float)velocity.GetAngle();
            AnimationObject counterParticle = new AnimationObject(position, "Enemies/DLC_MORTOS/bossGatoJackson/fx_splash1", 3, 1f);
            // The callback kills the splash object when the animation ends, so it plays once and
            // is then removed.
            counterParticle.anim.AddAnimationC("a", 55, 63, 4, 3, LoopType.LoopOnce, 0, 0, 0, 0, () =>
             {
                counterParticle.kill = true;
             });
            counterParticle.anim.SetAnimation("a", false);
            counterParticle.anim.drawColor = Color.Lerp(Color.White, Color.White, 0.8f);
            // The splash is turned to match the projectile's travel angle, plus three quarter
            // turns.
            counterParticle.anim.rotation = angle + MathHelper.PiOver2 + MathHelper.Pi;
            counterParticle.bringelDraw = true;
            counterParticle.anim.origin = new Vector2(27, 63);
            Sandbox.Self.AddObject(counterParticle);
        }
    }
}
