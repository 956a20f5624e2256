/*
 * Implements a villager NPC that loops a hammering sound while idle and on screen, and talks when
 * the hero overlaps it and presses select. Talking locks the hero, shows a timed textbox above the
 * NPC, turns the NPC toward the hero and mutes the hammering. UpdateTalk waits for the textbox to
 * be killed, then unlocks the hero and returns to idle with a 30-frame cooldown before another
 * talk can start.
 */
#region Using Statements
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Objects.GameObjects;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MelneTia.Scenes;
using FMOD;
#endregion

namespace MelneTia.Objects.NPCs
{
    class Handyman : Character
    {
        Textbox t;
        int talkCooldown;
        Channel marteladaChannel;
        /// <summary>
        /// While true, the hammering sound is not played; talking sets it true and finishing the
        /// talk sets it back to false.
        /// </summary>
        bool _noAudio = false;
        public Handyman(bool noAudio = false) : base(Loader.LoadTexture("NPCs/villager6"))
        {
            _noAudio = noAudio;
            animation.AddAnimationC("idle", 64, 64, 3, 12, Animation.LoopType.InfiniteLoop, 128);
            animation.AddAnimationC("talk", 64, 64, 2, 12, Animation.LoopType.InfiniteLoop);
            AddState("idle", UpdateIdle);
            AddState("talk", UpdateTalk);
            ChangeState("idle");

            SoundManager.CreateSound("Martelando", "Content/Sound/Level 0/Martelando.ogg", MODE.LOOP_OFF | MODE._2D);
        }

        private void UpdateIdle()
        {
            // The sound is triggered when the animation's time counter is exactly 12. Any channel
            // still playing is stopped first, so hammer hits never overlap.
            if (!_noAudio && animation.timeCounter == 12f && onScreen)
            {
                if(marteladaChannel.hasHandle()) marteladaChannel.stop();

                marteladaChannel = SoundManager.PlaySceneSoundFX("Martelando");
            }

            if (Sandbox.Self == null) return;

            // After a conversation, talk input is ignored for 30 updates, so the select press that
            // closed the textbox does not start a new talk at once.
            if (talkCooldown > 0)
            {
                talkCooldown--;
                return;
            }

            if (Sandbox.Self.hero.collisionBounds.Intersects(collisionBounds) && Controller.IsSelectPressed())
            {
                Sandbox.Self.hero.ChangeState("idle", false);
                Sandbox.Self.hero.Velocity = Vector2.Zero;
                t = new Textbox(GetNpcString("NPC_Handyman_1"), "Left",false,4);
                t.Position = Position;
                t.Position.Y -= 80;
                // The textbox is timed for 240 ticks and placed 80 pixels above the NPC before
                // being centred.
                t.timer = 240;
                t.timed = true;
                t.CenterTextbox();
                Sandbox.Self.AddObject(t);
                _noAudio = true;
                ChangeState("talk");
                // The sprite is flipped when the hero is to the left of the NPC's centre, so the
                // NPC faces the hero while talking.
                if(Sandbox.Self.hero.collisionBounds.Center.X < collisionBounds.Center.X)
                {
                    animation.flip = SpriteEffects.FlipHorizontally;
                }
                else
                {
                    animation.flip = SpriteEffects.None;
                }
                Sandbox.Self.hero.TalkToNPC(false);
            }
        }

        public override void Initialize()
        {
            // Moves this NPC to index 0 of Sandbox.Self.objList before base initialisation.
            Sandbox.Self.objList.Remove(this);
            Sandbox.Self.objList.Insert(0, this);
            base.Initialize();
        }

        void UpdateTalk()
        {
            // t is set when the talk state is entered, and the killed textbox is dropped here so a
            // new one is made on the next talk.
            if (t.kill)
            {
                t = null;
                Sandbox.Self.hero.UnlockHero();
                talkCooldown = 30;
                ChangeState("idle");
                _noAudio = false;
                animation.flip = SpriteEffects.None;
            }
        }

        public override void CalculateCollisionBounds()
        {
            // The bounds are a 64x64 box matching the 64x64 animation frames, built at Position
            // and adjusted by CenterOnTopLeft.
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 64, 64).CenterOnTopLeft();
        }

        #region StringHelper
        private string GetNpcString(string name)
        {
            return LanguageManager.GetNPCString(name);
        }
        #endregion
    }
}
