/*
 * An egg falls under half gravity and passes through solids until its Y passes _minBreakHeight.
 * Below that height it breaks on contact with the hero, rising lava, or a solid or semi-solid
 * tile. Breaking plays a sound and spawns a fire-skinned spider at the egg's position. It also
 * scatters nine fragments cut from the egg texture in a 3×3 grid.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core;
using MelneTia.Engine.Tilemap;
using MelneTia.Engine.Utils;
using MelneTia.Scenes;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects
{
    class SpiderEgg : DynamicObject
    {
        List<Rectangle> _sources;
        int _minBreakHeight;
        public SpiderEgg(int minBreakHeight) : base(Loader.LoadTexture("Enemies/bossSpider/pedraovo"))
        {
            _minBreakHeight = minBreakHeight;
            collidesWithSolid = false;
            // A 3×3 split gives the nine source rectangles that the nine fragments in Break use
            // one each.
            _sources = JewUtils.ShatterSource(texture, 3, 3);

            SoundManager.CreateSound("eggbreak", "Content/Enemies/bossSpider/Spider Mini aranha caindo na plataforma.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            ApplyGravity = true;
            gravityMultiplier = 0.5f;
        }

        public override void Update(GameTime gameTime)
        {
            if (Position.Y > _minBreakHeight)
            {
                collidesWithSolid = true;
            }

            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Contacts above the break height are ignored. At exactly _minBreakHeight a contact is
            // still handled, even though Update has not yet turned on solid collision.
            if (Position.Y < _minBreakHeight) return;

            if (otherObject is Hero)
            {
                // The hero takes 2 damage unless the egg touches the shield bounds, but the egg
                // breaks either way.
                if (!collisionBounds.Intersects(Scenes.Sandbox.Self.hero.shieldBounds))
                {
                    (otherObject as Hero).Hurt(2, collisionBounds);
                }

                Break();
            }
            if (otherObject is RisingLava)
            {
                Break();
            }

            base.OnCollide(otherObject);
        }

        public override void OnCollide(Tile tile)
        {
            if (tile.semiSolid || tile.solid)
            {
                Break();
            }

            base.OnCollide(tile);
        }

        private void Break()
        {
            // This guard stops a second break, for example when the hero and a tile are both hit
            // in the same frame, from spawning another spider.
            if (kill) return;
            SoundManager.PlaySceneSoundFX("eggbreak", false);

            kill = true;
            Spider spider = new Spider(false, false);
            spider.Position = this.Position;
            spider.animation.spriteSheet = Loader.LoadTexture("Enemies/bossSpider/firespider");
            spider.Hurt(0);
            spider.NoDrop = true;
            Scenes.Sandbox.Self.AddObject(spider);

            spider.DropOnlyHearts();

            for (int i = 0; i < 9; i++)
            {
                Engine.Core.Particles.Particle fragment = new Engine.Core.Particles.Particle(texture, RNG.NextVector2(collisionBounds));
                // Fragments start with X velocity in -3..3 and Y velocity in -3..1, then fall at
                // 0.5 per frame. Alpha starts at 1.5 and drops by 0.025 per frame, reaching 0
                // after 60 frames.
                fragment.velocity = RNG.NextVector2(-3, 3, -3, 1);
                fragment.acceleration = new Vector2(0, 0.5f);
                fragment.alphaDecay = 0.025f;
                fragment.alpha = 1.5f;
                fragment.rotation = RNG.NextFloat(-0.2f, 0.2f);
                fragment.ChangeSourceRect(_sources[i]);

                Scenes.Sandbox.Self.particleLayers[3].AddSimpleParticle(fragment);

            }

        }

    }
}
