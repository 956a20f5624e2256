/*
 * Plays the scene after the first boss: the hero walks right, the camera is released, and a
 * textbox appears once the hero passes X 1672. The fanfare then plays as the textbox goes, and the
 * hero celebrates, blinks and walks on to X 2672 with a head-down walk. The fanfare is registered
 * in the constructor with a path built from the current language prefix and is played from
 * DestroyTextBox.
 */
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Objects.Events;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Core
{
    class CutScene14BossEnd : Cutscene
    {
        /// <summary>
        /// Keeps AddTextBox to a single call while WalkHero keeps running after the hero arrives.
        /// </summary>
        bool textboxAdded = false;
        Textbox textbox;
        public CutScene14BossEnd(Rectangle area, string name) : base(area, name)
        {

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 100));

            AddEvent(()=>UnlockCamera(), 3000);
            AddEvent(()=>WalkHero(), 3000, 13000);
            AddEvent(()=>DestroyTextBox(), 17500);
            AddEvent(() => Commemorate(), 18500);
            AddEvent(() => { hero.ChangeState("idle_piscada", false); }, 20000);
            AddEvent(() => WalkHeroPart2(), 21500, 28000);
            AddEvent(() => { hero.ChangeState("andando_cabisbaixo_direita", false); }, 22300);

            Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("victoryFanfare14", $"Content/Sound/Level 1/fanfare{LanguageManager.GetCurrentLanguagePrefix(true)}.ogg");
        }

        void Commemorate()
        {
            Sandbox.Self.hero.ChangeState("victory", false);
        }

        void WalkHeroPart2()
        {
            // Adds a new RIGHT step of 160 only when the command list is empty, so steps do not
            // pile up while one is pending.
            if (hero.Position.X < 2672 && commandList.Count == 0)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 160));

            }
        }

        void UnlockCamera()
        {
            Sandbox.Self.GetObjectByName<CameraArea>("Camera").Trigger();
            Sandbox.Self.hero.UnlockHero();
        }

        /// <summary>
        /// Runs from 3000 to 13000. It walks the hero in steps until X 1672, then shows the textbox
        /// once.
        /// </summary>
        void WalkHero()
        {
            if (hero.Position.X < 1672)
            {
                if (commandList.Count == 0)
                {
                    commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 160));
                }
            }
            else if (!textboxAdded)
                        {
                AddTextBox();
            }
        }

        void AddTextBox()
        {
            string text = LanguageManager.GetHUDString("level1_princess_joke");
            // The textbox X is the camera's left edge plus 80 plus 144; with the left edge at 1500
            // it sits at 1724, with Y at 136.
            int textboxX = Sandbox.Self.camera.GetCameraBounds().Left + 80;
            textbox = new Textbox(text, "Center", false, 4) { Position = new Vector2(textboxX+144, 136) };
            Sandbox.Self.AddObject(textbox);
            textboxAdded = true;
        }

        /// <summary>
        /// Needs AddTextBox to have run, that is, the hero must reach X 1672 before 17500, because
        /// textbox is null until then.
        /// </summary>
        void DestroyTextBox()
        {
            Music.DisconectedMelodyEventManager.PlayDisconectedEvent("victoryFanfare14", ChannelGroupManager.MusicVoices);
            textbox.Disappear();
        }
    }
}
