/*
 * An NPC that idles, swings its racket at random intervals and opens a dialogue textbox when the
 * hero overlaps it and presses select. Each update runs the handler of the current state: idle and
 * swing share UpdateIdle, and talk runs UpdateTalk. Talking locks the hero until the textbox is
 * killed, and after that a short cooldown blocks restarting the dialogue.
 */
#region Using Statements
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Objects.GameObjects;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MelneTia.Scenes;
using MelneTia.Engine;
#endregion

namespace MelneTia.Objects.NPCs
{
    class RacketBoy : Character
    {
        public Textbox t;
        /// <summary>
        /// Updates left before another talk can start. It is set to 30 when a talk ends.
        /// </summary>
        int talkCooldown;
        /// <summary>
        /// Counts down to the next swing. It starts at 0, and the check uses the value from before
        /// the decrement, so 0 passes once and the first swing begins on the second update.
        /// </summary>
        int animCoolDown;
        public RacketBoy() : base(Loader.LoadTexture("NPCs/racketboy"))
        {
            animation.AddAnimationC("idle", 64, 64, 12, 8, Animation.LoopType.InfiniteLoop);
            // The swing row starts at y 64, and its frame width is an eighth of the sheet. Its end
            // callback returns to idle, so the swing state borrows UpdateIdle and needs no
            // finishing logic of its own.
            animation.AddAnimationC("swing", animation.spriteSheet.Width / 8, 64, 8, 6, Animation.LoopType.FixedLastFrame, 0, 64, 0, 0, () => { ChangeState("idle"); });
            animation.AddAnimationC("talk", 64, 64, 2, 12, Animation.LoopType.InfiniteLoop, 0, 128);
            AddState("idle", UpdateIdle);
            AddState("swing", UpdateIdle);
            AddState("talk", UpdateTalk);
            ChangeState("idle");

            spriteLayer = 2;
        }

        public override void Initialize()
        {
            Sandbox.Self.objList.Remove(this);
            Sandbox.Self.objList.Insert(0, this);

            base.Initialize();
        }

        void UpdateIdle()
        {
            if(animCoolDown-- < 0)
            {
                animCoolDown = RNG.NextInt(500, 700);
                ChangeState("swing");
            }

            if (talkCooldown > 0)
            {
                talkCooldown--;
                return;
            }

            // Idle and swing both run this check, so a talk can also start in the middle of a
            // swing.
            if (Sandbox.Self.hero.collisionBounds.Intersects(collisionBounds) && Controller.IsSelectPressed())
            {
                Sandbox.Self.hero.LockHero();
                Sandbox.Self.hero.Velocity = Vector2.Zero;
                t = new Textbox(GetNpcString("NPC_RacketBoy"), "Left",false,4);
                t.Position = Position;
                t.Position.Y -= 80;
                t.CenterTextbox();
                Sandbox.Self.AddObject(t);
                
                ChangeState("talk");
                Sandbox.Self.hero.ChangeState("idle", false);
                Controller.ClearAllCommandBuffers();
                Sandbox.Self.hero.TalkToNPC(false);
            }
        }

        void UpdateTalk()
        {
            if (t.kill)
            {
                t = null;
                Sandbox.Self.hero.UnlockHero();
                // The 30-update cooldown keeps a select press that closes the textbox from
                // reopening the dialogue at once.
                talkCooldown = 30;
                ChangeState("idle");
            }
        }

        public override void CalculateCollisionBounds()
        {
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
