/*
 * A brake-and-reverse zone on a minecart track. While a MinecartHero on the track passes through,
 * its speed falls until it is slow enough, and then the linked path's points are reversed. After
 * that, each touch adds speed until it can Boost. A looping brake sound plays only while the cart
 * is braking.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MelneTia.Scenes;
using System;
using FMOD;

namespace MelneTia.Objects.GameObjects
{
    class Inverter : Object2D
    {
        string pathName;
        public MinecartPath path;
        public bool inverted;
        Channel sound;

        public Inverter(string path, Rectangle area):base(null)
        {
            collisionBounds = area;
            pathName = path;
            collidesWithSolid = false;

            SoundManager.CreateSound("Carrinho freando", "Content/Sound/Level 5/Carrinho freando.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);

            ignoreCollisionWith.Add(typeof(MinecartPath));
            ignoreCollisionWith.Add(typeof(Coin));
            sound = SoundManager.PlaySceneSoundFX("Carrinho freando", true);
        }

        public override void Initialize()
        {
            //Gets the path reference
            path = Sandbox.Self.GetObjectByName<MinecartPath>(pathName);
            base.Initialize();
        }

        public override void CalculateCollisionBounds()
        {
            //Handled in construction
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is MinecartHero)
            {
                bool soundPaused = true;

                var hero = otherObject as MinecartHero;

                // A crashed cart stops the sound and returns before base.OnCollide.
                if (hero.IsCrashed())
                {
                    sound.stop();
                    return;
                }

                if (!inverted)
                {
                    if (hero.onTrack)
                    {
                        if (hero.speed > 0f)
                            soundPaused = false;
                        // Above speed 2 both cuts apply, so 3.0 becomes 2.88; at or below 0.2 the
                        // path is reversed instead.
                        if (hero.Speed > 2f)
                            hero.Speed -= 0.04f;
                        if (hero.Speed > 0.2)
                        {
                            hero.ChangeState("brake");
                            hero.Speed -= 0.08f;
                        }
                        else
                        {
                            path.points.Reverse();
                            inverted = true;
                        }
                    }
                }
                else
                {
                    // After the reversal the cart gains 0.5 per touch, so from rest it takes about
                    // 10 touches to reach 5, and each touch after that calls Boost.
                    if (hero.Speed < 5)
                        hero.Speed += 0.5f;
                    else
                        hero.Boost();
                }
                sound.setPaused(soundPaused);
            }

            base.OnCollide(otherObject);
        }

        ~Inverter()
        {
            // The loop is stopped when the object is finalized.
            sound.stop();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (HeroGame.DrawDebug)
            {
                collisionBounds.DrawRectangle(spriteBatch, Color.OrangeRed);
            }
            base.Draw(spriteBatch);
        }
    }
}
