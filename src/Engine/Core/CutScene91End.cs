/*
 * Plays the letter scene at the end of the level, with every cue shifted by the time left in the
 * current harmony section. A one-hit zombie appears, and the hero is walked right to two set X
 * marks with short left presses and a hop in between. The MatoComCarta object is hidden, and the
 * camera is centered and slowed. Two textboxes then follow each other at the same spot. Finally
 * the hero attacks and walks right.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Engine.Music;

namespace MelneTia.Engine.Core
{
    class CutScene91End : Cutscene
    {
        int offset;
        Textbox cutTextbox;
        float oldTweenFactor;
        Zombie zombieCutscene;
        MatoComCarta matoComCarta;
        Vector2 caixaPos;

        public CutScene91End(Rectangle area, string name)
            : base(area, name)
        {
            uint current = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out current, FMOD.TIMEUNIT.MS);
            // This uses the same remaining-time calculation as the Cid meeting. The clamp below
            // keeps any cue from being scheduled before the scene starts.
            offset = (int)(MusicManager.Self.currentHarmony.duration - (current - MusicManager.Self.currentHarmony.entry_time));
            Trace.WriteLine("CutScene91End: offset: " + offset);
            if (offset <= 0)
                offset = 0;
            // accurateTime is a base Cutscene setting, switched on for this scene only.
            accurateTime = true;

            Trace.WriteLine("CutScene91End: Get zombie");
            zombieCutscene = Scenes.Sandbox.Self.GetObjectByName<Zombie>("ZombieCutscene");

            // With HP 1 a single hit defeats the zombie, and NoDrop means it leaves no item.
            zombieCutscene.HP = 1;
            zombieCutscene.left = true;
            zombieCutscene.speed = 0.65f;
            zombieCutscene.NoDrop = true;

            Trace.WriteLine("CutScene91End: Get carta");
            matoComCarta = Scenes.Sandbox.Self.GetObjectByName<MatoComCarta>("MatoComCarta");

            eventList.Add(new CutsceneEvent(() =>
            {
                if (zombieCutscene != null)
                    zombieCutscene.ChangeState("appear", true);
            }, offset));

            // In the first 6 s the hero is walked right until X 15760. From 6 s to 9 s it is
            // walked on to X 15880.
            AddEvent(moveHero, offset, 6000 + offset);
            AddEvent(moveHero2, 6000 + offset, 9000 + offset);

            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 3100 + offset, 3500 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                hero.Velocity.Y = -2;
            }, 8700 + offset));

            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 9200 + offset, 9600 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                // Alpha 0 hides the MatoComCarta object at the same moment the second left press
                // begins.
                matoComCarta.alpha = 0;
            }, 9200 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                Scenes.Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
                // The tween factor in use is stored in oldTweenFactor before the slower 0.014 is
                // applied.
                oldTweenFactor = Scenes.Sandbox.Self.camera.tweenFactor;
                Scenes.Sandbox.Self.camera.tweenFactor = 0.014f;
            }, 9800 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                // The first box is placed at the hero's position plus (-120, 40 - 130), which is
                // 90 above, and then centered. Its resulting position is stored in caixaPos.
                cutTextbox = new Textbox(LanguageManager.GetHUDString("LDM_carta1"), "Left", false, 4);
                cutTextbox.Position = hero.Position + new Vector2(-120, 40);
                cutTextbox.Position.Y -= 130;
                cutTextbox.CenterTextbox();
                caixaPos = cutTextbox.Position;
                Scenes.Sandbox.Self.AddObject(cutTextbox);
            }, 12387 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                // The first box starts fading 100 ms before the second box appears, at 24774 ms
                // past the offset.
                cutTextbox.disappearing = true;
            }, 12387 + 12387 + offset - 100));

            eventList.Add(new CutsceneEvent(() =>
            {
                cutTextbox = new Textbox(LanguageManager.GetHUDString("LDM_carta2"), "Left", false, 4);
                // The second box reuses caixaPos without recentering, so it appears exactly where
                // the first box ended up.
                cutTextbox.Position = caixaPos;
                Scenes.Sandbox.Self.AddObject(cutTextbox);
            }, 12387 + 12387 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                cutTextbox.disappearing = true;
            }, 12387 + 12387 + 6000 + offset));

            // The walk right runs from 31274 to 36774 ms past the offset. The attack at 33274 ms
            // falls inside that walk.
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 12387 + 18887 + offset, 12387 + 24387 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 12387 + 14887 + offset + 6000));
        }

        void moveHero()
        {
            // The hero gets an immediate RIGHT command on each call while left of X 15760.
            // moveHero2 does the same with X 15880.
            if (hero.Position.X < 15760)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }
        }
        void moveHero2()
        {
            if (hero.Position.X < 15880)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        string GetNpcString(string name)
        {
            return LanguageManager.GetNPCString(name);
        }
    }
}
