/*
 * Implements a floating pickup that grants an extra life once. On contact with the hero it adds a
 * life to the save, shows and sounds the HUD life box, sets its stage switch, kills itself and
 * plays a fanfare. Initialize kills it up front when that switch is already set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Diagnostics;
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    class LifeToken : Object2D
    {
        float floatCounter;
        Vector2 initialPosition;
        Switch targetSwitch;

        FMOD.Channel fanfare;

        public LifeToken(Vector2 position) : base(Loader.LoadTexture("Objects/lifeToken", Loader.ContentGroup.LEVEL))
        {
            position += new Vector2(texture.Width / 2, texture.Height / 2);
            initialPosition = Position = position;
            SoundManager.CreateSound("Fanfarra_vida", @"Content/Sound/All/Fanfarra_vida.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Returning once killed stops a second contact from granting another life.
            if (kill)
                return;
            if (otherObject is Hero)
            {
                Save.StageSave.saveInfo.lives++;
                Sandbox.Self.hud.lifeBox.Show();
                Sandbox.Self.hud.lifeBox.PlaySound();
                targetSwitch.value = true;
                kill = true;
                PlaySound();
            }
            base.OnCollide(otherObject);
        }

        public void PlaySound()
        {
            bool playing = false;
            // A fanfare already playing on the stored channel is left alone; a new one starts only
            // when no channel is stored or the old one has stopped.
            if (fanfare.hasHandle())
                fanfare.isPlaying(out playing);
            if (!playing)
            {
                fanfare = SoundManager.PlaySceneSoundFX("Fanfarra_vida", false);
                fanfare.setVolume(0.4f);
            }
        }

        public override void Initialize()
        {
            // Uses the same switch name scheme as HeroCoin, keyed by this object's index in
            // Sandbox.Self.objList, so the saved state follows list order.
            targetSwitch = SwitchManager.stage.GetSwitch("HeroCoin" + Sandbox.Self.objList.IndexOf(this).ToString());
            Trace.WriteLine("Coin spawned {0}", targetSwitch.name);
            if (targetSwitch.value)
                kill = true;
            base.Initialize();
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 26, 26).CenterOnTopLeft();
        }

        public override void Update(GameTime gameTime)
        {
            floatCounter += 0.05f;
            Position.Y = initialPosition.Y + (float)(Math.Sin((double)floatCounter) * 3f);
            base.Update(gameTime);
        }
    }
}
