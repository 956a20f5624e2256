/*
 * A poison smoke particle that poisons the hero while the hero's bounds contain the particle's
 * position. Its alpha runs past 1: Draw mirrors it so the cloud fades in and then out, and IsKill
 * removes it once alpha exceeds 2.
 */
using System;
using System.Linq;
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Engine.Core.Particles;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Objects.GameObjects;

namespace MelneTia.Objects.Enemies
{
    class PoisonCloud : Particle
    {
        Hero _hero;
        public PoisonCloud(Vector2 pos) : base(Loader.LoadTexture("Particles/smoke" + RNG.NextInt(1,3), Loader.ContentGroup.LEVEL), pos)
        {
            color = new Color(192, 223, 191);
            _hero = Sandbox.Self.hero;
        }

        public override void Update()
        {
            // Only the early part of the cloud's life is harmful: once alpha reaches 1.2 it has
            // begun fading and no longer poisons. An ethereal hero is never affected.
            if (alpha < 1.2 && _hero.collisionBounds.Contains(position.ToPoint())
                && !_hero.ethereal)
            {
                _hero.statusEffect = Hero.StatusEffect.POISON;
                _hero.poisonCounter = 180;
                // Touching any cloud also clears the boss achievement flag.
                FungozilaBoss.CanRecieveAchievement = false;
            }
            base.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Alpha above 1 is mirrored around 1: a stored alpha of 1.5 draws at 0.5, and 2 draws
            // invisible, the point where IsKill ends the particle.
            float alpha = this.alpha > 1 ? 2 - this.alpha : this.alpha;
            spriteBatch.Draw(texture, position, sourceRectangle, color * alpha, angle, origin, scale, spriteEffect, 0f);
        }

        public override bool IsKill()
        {
            return alpha > 2;
        }
    }
}
