/*
 * Runs a spike trap: when the hero enters the zone just above it, a 150-update cycle plays a
 * sound, raises the spikes 32 units, holds them and lowers them again. The spikes hurt the hero on
 * contact while they are up. Update advances the cycle, rebuilds the spike rectangle from the
 * current offset and then checks the hero, whose reference Initialize stores.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class SpikeTrap : Object2D
    {
        bool _triggered = false;
        int _triggerCounter = 0;
        Rectangle _spikesRect;
        int _offsetY = 0;

        Hero _heroRef;

        public SpikeTrap()
            : base(Loader.LoadTexture("Enemies/spike_trap", Loader.ContentGroup.LEVEL))
        {
            setOrigin(0, 0);
            spriteLayer = 1;

            // Ten sound variants are registered; a randomly chosen one plays each time the spikes
            // fire.
            for (int i = 1; i <= 10; i++)
            {
                SoundManager.CreateSound("Spike trap " + i, "Content/Sound/Level 4/Spike trap " + i + ".ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            }

            ignoresCollision = true;
        }

        public override void Initialize()
        {
            _heroRef = Scenes.Sandbox.Self.hero;
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (_triggered)
            {
                _triggerCounter++;

                // Timeline in updates: sound at 15, rise from 30 to 45, hold until 120, lower from
                // 121 to 150, then reset.
                if (_triggerCounter == 15)
                {
                    SoundManager.PlaySceneSoundFX("Spike trap " + RNG.NextInt(1, 11), false).setVolume(0.6f);
                }

                if (_triggerCounter >= 30 && _triggerCounter <= 45)
                {
                    _offsetY = -(int)Tween.ExpoEaseOut(_triggerCounter - 30, 0, 32, 15);
                }

                if (_triggerCounter > 120 && _triggerCounter <= 150)
                {
                    _offsetY = -32 + (int)Tween.ExpoEaseIn(_triggerCounter - 120, 0, 32, 30);
                }

                // If the hero is still in the zone after the reset, the hero check in the same
                // update starts a new cycle at once.
                if (_triggerCounter == 150)
                {
                    _triggerCounter = 0;
                    _triggered = false;
                }
            }

            // The 24-high spike rectangle starts 24 units below Position and moves up by the
            // offset, so at -32 it pokes above Position.
            _spikesRect = new Rectangle(
                Position.intX(), Position.intY() + 24 + _offsetY, 32, 24);

            verifyCollisionWithHero();
        }

        public void verifyCollisionWithHero()
        {
            if (collisionBounds.Intersects(_heroRef.collisionBounds))
            {
                if (!_triggered)
                {
                    _triggered = true;
                    _triggerCounter = 0;
                }

                // A negative offset means the spikes have left their rest position; damage needs
                // the hero both in the trigger zone and overlapping the spikes.
                if (_offsetY < 0)
                {
                    if (_heroRef.collisionBounds.Intersects(_spikesRect))
                    {
                        _heroRef.Hurt(2, _spikesRect);
                    }
                }
            }
        }

        public override void CalculateCollisionBounds()
        {
            // The trigger zone starts one tile above Position and is one and a half tiles tall.
            collisionBounds = new Rectangle(Position.intX(), Position.intY() - ObjectFramework.TILESIZE, 32,
                ObjectFramework.TILESIZE + ObjectFramework.TILESIZE / 2);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, _spikesRect, Color.White);
        }
    }
}
