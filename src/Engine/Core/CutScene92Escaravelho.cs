/*
 * Scripts the hero opening a special chest and taking a beetle out of it. The hero starts hidden
 * and is shown once idle, walks to the chest and attacks it. The beetle then fades in beside the
 * chest, while the hero steps right of the chest and back. Next the beetle hovers, bobbing, over
 * the hero in the collecting pose until it fades and is removed. The hero then walks left, attacks
 * four times and leaves to the right. offset stays 0, and the walk targets are measured from the
 * chest's X.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Engine.Music;

namespace MelneTia.Engine.Core
{
    class CutScene92Escaravelho : Cutscene
    {
        Escaravelho escaravelho;
        int offset = 0;
        SpecialChest chest;
        float escaravelhoPositionVariation;
        /// <summary>
        /// This fade level is kept apart from the sprite, eased on each call and multiplied into
        /// White to get the beetle's color.
        /// </summary>
        float escaravelhoAlpha;

        public CutScene92Escaravelho(Rectangle area, string name)
            : base(area, name)
        {
            heroCanBlink = false;
            hero.animation.flip = SpriteEffects.None;
            // Alpha -1 keeps the hero hidden until AppearHero sets it to 1.
            hero.animation.alpha = -1;
            hero.Velocity = Vector2.Zero;
            hero.Position.X += 22;
            // The beetle is built here but only added to the scene at 15700 ms.
            escaravelho = new Escaravelho(hero.Position, 3);
            chest = Scenes.Sandbox.Self.GetObjectByName<SpecialChest>("SpecialChest");
            AddEvent(AppearHero, 0, 3150);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 3150, 3600));

            uint current = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out current, FMOD.TIMEUNIT.MS);

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 4800 + offset, 5200 + offset));

            AddEvent(moveHeroToBau, 11200 + offset, 15000 + offset);
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 15000 + offset));
            AddEvent(AddEscaravelho, 15700 + offset);
            AddEvent(AppearEscaravelho, 15700 + offset, 17000 + offset);
            AddEvent(AddEscaravelho, 16700 + offset);
            AddEvent(moveHeroToDireitaDoBau, 17000 + offset, 20000 + offset);
            AddEvent(moveHeroToEsquerdaDoBau, 21400 + offset, 23000 + offset);

            AddEvent(HeroPegaEscaravelho, 28000 + offset);
            AddEvent(MoveEscaravelhoEncimaDoHeroi, 28000 + offset, 32500 + offset);

            AddEvent(DissapearEscaravelho, 31500 + offset, 32500 + offset);
            AddEvent(RemoveEscaravelho, 32500 + offset);

            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 33000 + offset, 33820 + offset));

            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 37000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 37550 + offset));
            eventList.Add(new CutsceneEvent(() =>
            {
                hero.animation.flip = SpriteEffects.None;
            }, 38000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 38300 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 38850 + offset));

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 46000 + offset, 47800 + offset));
        }

        void moveHeroToBau()
        {
            // The target is chest X + 22. Example: with the chest at X 1000, the hero walks right
            // until X 1022.
            if (hero.Position.X < chest.Position.X - 42 + 64)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }
        }
        void moveHeroToDireitaDoBau()
        {
            // The target is chest X + 106. Once there, the hero is flipped to face left.
            if (hero.Position.X < chest.Position.X + 42 + 64)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }
            else
            {
                hero.animation.flip = SpriteEffects.FlipHorizontally;
            }
        }
        void moveHeroToEsquerdaDoBau()
        {
            // The hero walks back left to chest X + 22, then faces right again.
            if (hero.Position.X > chest.Position.X - 42 + 64)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 0));
            }
            else
            {
                hero.animation.flip = SpriteEffects.None;
            }
        }

        void AppearHero()
        {
            // The hero is shown only once it is idle. Until then its alpha stays at -1.
            if (hero.currentState.name == "idle")
            {
                hero.animation.flip = SpriteEffects.None;
                hero.animation.alpha = 1;
            }
        }

        void AddEscaravelho()
        {
            Scenes.Sandbox.Self.AddObject(escaravelho);
            // Each call places the beetle at chest + (62, 76) and resets its fade to 0, so the
            // second call at 16700 ms restarts the fade-in.
            escaravelho.Position = chest.Position + new Vector2(62, 76);
            escaravelhoAlpha = 0;
            escaravelho.animation.Color = Color.White * escaravelhoAlpha;
        }

        void AppearEscaravelho()
        {
            // Each call closes 8% of the remaining gap to 1, giving 0, 0.08, 0.1536 and so on.
            escaravelhoAlpha = MathHelper.Lerp(escaravelhoAlpha, 1, 0.08f);
            escaravelho.animation.Color = Color.White * escaravelhoAlpha;
        }

        void DissapearEscaravelho()
        {
            // The target -0.2 lies below zero, so the eased value actually crosses zero instead of
            // only nearing it. Starting from 1, the first step gives 0.892.
            escaravelhoAlpha = MathHelper.Lerp(escaravelhoAlpha, -0.2f, 0.09f);
            escaravelho.animation.Color = Color.White * escaravelhoAlpha;
        }

        void HeroPegaEscaravelho()
        {
            hero.ChangeState("collectingItem_cutscene", false);
            escaravelho.Position = hero.Position + new Vector2(0, -32);
        }

        void MoveEscaravelhoEncimaDoHeroi()
        {
            // The phase grows by 0.04 per call, so the beetle bobs up to 4 units around its spot
            // 32 above the hero, completing one cycle about every 157 calls.
            escaravelhoPositionVariation += 0.04f;

            escaravelho.Position = hero.Position + new Vector2(0, -32 + (float)Math.Sin(escaravelhoPositionVariation) * 4);
        }

        void RemoveEscaravelho()
        {
            escaravelho.kill = true;
            // Killing the beetle and returning the hero to idle ends the collecting pose begun at
            // 28000 ms.
            hero.ChangeState("idle", false);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            // Gravity and solid collision are switched back on for the hero when the scene ends.
            hero.collidesWithSolid = true;
            hero.ChangeState("idle", true);
        }
    }
}
