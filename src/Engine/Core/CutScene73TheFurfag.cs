/*
 * Defines a cutscene that walks the hero to a point 150 units beside the sorcerer boss, on the
 * side the hero already stands, and then turns its sprite to match that side. The constructor
 * finds the boss, picks the target X and makes the hero invulnerable. One event runs each frame
 * from 0 to 4000 ms and queues a left or right command until the hero is within 5 units. The scene
 * ends, and invulnerability is lifted, only once the CanMorph switch becomes true.
 */
using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using MelneTia.Objects;
using MelneTia.Scenes;
using MelneTia.Engine.Music;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework.Input;
using MelneTia.Objects.Events;


namespace MelneTia.Engine.Core
{
    class CutScene73TheFurfag : Cutscene
    {
        SorcererBoss bruxo;
        bool onDesiredPosition;
        float desiredX;

        Switch canMorph;
        public CutScene73TheFurfag(Rectangle area,
            string name) :
            base(area, name)
        {
            canMorph = SwitchManager.local.GetSwitch("CanMorph");
            bruxo = Sandbox.Self.GetObjectByName<SorcererBoss>("SorcererBoss");
            hero.SetCutsceneInvul(true);

            AddEvent(moveHero, 0, 4000);

            onDesiredPosition = false;
            // Example: with the boss at X 1000 and the hero at 1200, desiredX becomes 1150; a hero
            // at 800 would target 850 instead.
            if (hero.Position.X >= bruxo.Position.X)
            {
                desiredX = bruxo.Position.X + 150;
            }
            else
            {
                desiredX = bruxo.Position.X - 150;
            }
        }

        void moveHero()
        {
            if (!onDesiredPosition)
            {
                // The 5 unit tolerance lets the walk stop even though each queued step can
                // overshoot the exact target.
                if (MathHelper.Distance(desiredX, hero.Position.X) > 5)
                {
                    if (desiredX > hero.Position.X)
                    {
                        commandList.Add(new CutsceneCommand(Command.RIGHT, 0));
                    }
                    else
                    {
                        commandList.Add(new CutsceneCommand(Command.LEFT, 0));
                    }
                }
                else
                {
                    onDesiredPosition = true;
                }
            }
            else
            {
                // Once in place, the sprite is mirrored when the hero is at or right of the boss's
                // X, and left unmirrored otherwise.
                if (hero.Position.X >= bruxo.Position.X)
                {
                    hero.animation.flip = SpriteEffects.FlipHorizontally;
                }
                else
                {
                    hero.animation.flip = SpriteEffects.None;
                }
            }

        }

        public override void VerifyCutsceneEnd()
        {
            // This is polled rather than timed, so the scene lasts until the switch looked up in
            // the constructor is set.
            cutSceneEnded = canMorph.value;

            if (cutSceneEnded)
            {
                hero.SetCutsceneInvul(false);
            }
        }

    }
}
