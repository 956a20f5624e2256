/*
 * Runs the controls-remapping screen: Start builds a 16-entry menu (13 ControlChanger rows for the
 * game commands, then Apply, Reset and Cancel buttons in one horizontal row), Update moves a sword
 * cursor through it and passes each frame to the selected entry, and Draw fades everything in or
 * out through globalAlpha. Whether a Pause was passed in picks the layout: without one the screen
 * is full size with a village backdrop and a Handyman figure, with one it is a smaller panel
 * centred on x 426. Start also rebuilds the static actions dictionary from Controller.actions, and
 * the static changingACommand flag stops navigation while set. Start must run before Update or
 * Draw, since it creates the list, cursor and textures they use.
 */
#region Using Statements

using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using MelneTia.HUD;
using MelneTia.Objects.NPCs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
#endregion Using Statements

namespace MelneTia.Scenes.Controls
{
    class InGameControlls : SceneBase
    {
        public Object2D bg;
        public Object2D buttons;
        public Object2D header;
        public Object2D backButton;

        /// <summary>
        /// Shared opacity for the panel, header, cursor and entries; it starts at 0 so the screen
        /// fades in, and Draw eases it toward just above 1 while appearing is true and toward just
        /// below 0 otherwise.
        /// </summary>
        public float globalAlpha = 0;

        /// <summary>
        /// Entries in navigation order; the last three are the button row, which Update treats as a
        /// horizontal group, so any new row must go before them.
        /// </summary>
        List<OptionClass> optionList;
        /// <summary>
        /// Index of the selected entry in optionList.
        /// </summary>
        int optionIndex = 0;
        /// <summary>
        /// Null when built with the one-argument constructor; Start and Draw use that to choose the
        /// full-screen layout and its extra backdrop layers.
        /// </summary>
        Pause pause;
        Animation sword;
        /// <summary>
        /// Follows the selected entry's SelectionPosition each frame; the cursor is drawn at this
        /// point plus swordOffset.
        /// </summary>
        Vector2 swordPosition;
        Vector2 swordOffset;
        InGameOptions options;
        Texture2D pageBG;

        Color cor = new Color(67, 34, 35);

        /// <summary>
        /// Rebuilt from Controller.actions on every Start; public and static so it can be reached
        /// without a reference to this scene.
        /// </summary>
        public static Dictionary<KeyAction.Command, KeyGamePadCommand> actions = new Dictionary<Command, KeyGamePadCommand>();

        /// <summary>
        /// While true, Update skips all menu navigation but still updates the selected entry.
        /// </summary>
        public static bool changingACommand;
        Texture2D fakeFundo;
        /// <summary>
        /// Source rectangle covering only the left half of the fakeFundo texture, used for both
        /// overlay passes in Draw.
        /// </summary>
        Rectangle fakeFundoDrawRect;

        Texture2D vilaFundo;
        Vector2 vilaFundoPos;

        Handyman handyman;
        /// <summary>
        /// Set by Start; setting it false makes Draw fade the screen out.
        /// </summary>
        public bool appearing;

        /// <summary>
        /// Used without a pause menu, so pause stays null and the full-screen layout applies.
        /// </summary>
        public InGameControlls(InGameOptions options)
            : base()
        {
            this.options = options;
        }

        /// <summary>
        /// Used from the pause menu; the non-null pause selects the compact overlay layout with no
        /// backdrop layers.
        /// </summary>
        public InGameControlls(Pause pause, InGameOptions options)
            : base()
        {
            this.pause = pause;
            this.options = options;
        }

        public override void Start(params int[] parameters)
        {
            pageBG = Loader.LoadTexture("Menu/bgsubMenu");

            SoundManager.CreateSound("Selection", "Content/Sound/Hud/Selection.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Confirm 2", "Content/Sound/Hud/Confirm 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cancel", "Content/Sound/Hud/Cancel.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            backButton = new Object2D(Loader.LoadLanguageDependentTexture("Menu/Armario/botaoVoltar"));
            backButton.Position = new Vector2(445, 265);

            cor = new Color(67, 34, 35);
            bg = new Object2D(Loader.LoadTexture("Menu/Options/bg"));
            // The full-screen layout puts the panel's left edge at x 426, while the pause layout
            // subtracts half its width so the panel is centred on x 426.
            if (pause == null)
                bg.Position = new Vector2(426, 20);
            else
                bg.Position = new Vector2(426 - bg.Width/2, 49);
            bg.setOrigin(0, 0);
            // Per-layout nudges added to the header, row and button positions.
            int offsetY = (pause == null ? 7 : 2);
            int offsetX = (pause == null ? -1 : 8);

            header = new Object2D(Loader.LoadTexture("Menu/Controles/controles_titulo"));
            // For the full-screen layout (offsetX -1, offsetY 7) this gives bg.Position + (31,
            // 19).
            header.Position = bg.Position + new Vector2(38 + offsetX-6, 12 + offsetY);
            header.setOrigin(0, 0);

            fakeFundo = Loader.LoadTexture("Menu/bgmainMenu");
            fakeFundoDrawRect = new Rectangle(0, 0, fakeFundo.Width / 2, fakeFundo.Height);

            vilaFundo = Loader.LoadTexture("Menu/optionsfundo");
            vilaFundoPos = new Vector2(128, 22);

            // Gravity is off so the figure stays at its set position while Draw updates it every
            // frame.
            handyman = new Handyman(true);
            handyman.Position = new Vector2(297, 163);
            handyman.ApplyGravity = false;

            globalAlpha = 0;

            // Vertical pitch between control rows, in pixels.
            int spacing = 14;

            // Replacing the dictionary discards any entries from an earlier Start.
            actions = new Dictionary<Command, KeyGamePadCommand>();
            foreach (KeyValuePair<KeyAction.Command, KeyGamePadCommand> k in Controller.actions)
            {
                // Each entry gets a new KeyGamePadCommand made from the current keyboard key and
                // gamepad input, so the KeyGamePadCommand objects held by Controller.actions are
                // not the ones stored here.
                actions.Add(k.Key, new KeyGamePadCommand(k.Key, k.Value.keyAction.assignedKey, k.Value.gamePadAction.assignedInput));
            }
            if (pause == null)
            {
                // Row i's first argument is bg.Position + (32 + offsetX, 50 + 14 * i + offsetY);
                // here that is (31, 57 + 14 * i), so the RIGHT row (i = 3) sits at bg + (31, 99).
                // Every row's Position is set to the same point, bg + (130, 74), and the buttons
                // sit at y 251 with x 45, 113 and 185.
                optionList = new List<OptionClass>()
                {
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + offsetY), "controls_up", KeyAction.Command.UP, true)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + spacing + offsetY), "controls_down", KeyAction.Command.DOWN, true)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + spacing * 2 + offsetY), "controls_left", KeyAction.Command.LEFT, true)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + spacing * 3 + offsetY), "controls_right", KeyAction.Command.RIGHT, true)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + spacing * 4 + offsetY), "controls_jump", KeyAction.Command.JUMP, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + spacing * 5 + offsetY), "controls_dash", KeyAction.Command.DASH, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + spacing * 6 + offsetY), "controls_attack", KeyAction.Command.ATTACK, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + spacing * 7 + offsetY), "controls_defend", KeyAction.Command.DEFEND, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + spacing * 8 + offsetY), "controls_invisibility", KeyAction.Command.INVIS_POTION, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + spacing * 9 + offsetY), "controls_potions", KeyAction.Command.USE_POTION, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + spacing * 10 + offsetY), "controls_hookshot", KeyAction.Command.HOOKSHOT, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + spacing * 11 + offsetY), "controls_boomerang", KeyAction.Command.CROSSBOW, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + spacing * 12 + offsetY), "controls_switch_potions", KeyAction.Command.SELECT, false)
                    {
                         Position = bg.Position + new Vector2(00 +130, 60 + offsetY + 7)
                    },
                    new ApplyButton(options, new Vector2(-18, 0))
                    {
                         Position = bg.Position + new Vector2(00 + 45, 235+ 9+ offsetY),
                         drawOffset = new Vector2(82, 0)
                    },
                    new ResetButton(options)
                    {
                         Position = bg.Position + new Vector2(00 + 113, 235 + 9 + offsetY)
                    },
                    new CancelButton(options)
                    {
                         Position = bg.Position + new Vector2(00 + 185, 235 + 9 + offsetY)
                    }
                };
            }
            else
            {
                // Same 16 entries in the same order as the full-screen list, so the index rules in
                // Update hold for both; with offsetX 8 and offsetY 2 rows start at bg + (40, 52),
                // and the buttons sit at y 246, 5 px further right at x 50, 118 and 190.
                optionList = new List<OptionClass>()
                {
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50 + offsetY), "controls_up", KeyAction.Command.UP, true)
                    {
                         Position = bg.Position + new Vector2( 00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50+ spacing + offsetY), "controls_down", KeyAction.Command.DOWN, true)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50+ spacing * 2 + offsetY), "controls_left", KeyAction.Command.LEFT, true)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50+ spacing * 3 + offsetY), "controls_right", KeyAction.Command.RIGHT, true)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY +7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50+ spacing * 4 + offsetY), "controls_jump", KeyAction.Command.JUMP, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY +7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50+ spacing * 5 + offsetY), "controls_dash", KeyAction.Command.DASH, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50+ spacing * 6 + offsetY), "controls_attack", KeyAction.Command.ATTACK, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY +7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50+ spacing * 7 + offsetY), "controls_defend", KeyAction.Command.DEFEND, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY +7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50+ spacing * 8 + offsetY), "controls_invisibility", KeyAction.Command.INVIS_POTION, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY +7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50+ spacing * 9 + offsetY), "controls_potions", KeyAction.Command.USE_POTION, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50+ spacing * 10 + offsetY), "controls_hookshot", KeyAction.Command.HOOKSHOT, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50+ spacing * 11 + offsetY), "controls_boomerang", KeyAction.Command.CROSSBOW, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY +7)
                    },
                    new ControlChanger(bg.Position + new Vector2(32 + offsetX, 50+ spacing * 12 + offsetY), "controls_switch_potions", KeyAction.Command.SELECT, false)
                    {
                         Position = bg.Position + new Vector2(00 + 130, 60 + offsetY + 7)
                    },
                    new ApplyButton(options, new Vector2(-18, 0))
                    {
                         Position = bg.Position + new Vector2(00 + 50, 235 + offsetY + 9),
                         drawOffset = new Vector2(82, 0)
                    },
                    new ResetButton(options)
                    {
                         Position = bg.Position + new Vector2(00 + 118, 235 + offsetY + 9)
                    },
                    new CancelButton(options)
                    {
                         Position = bg.Position + new Vector2(00 + 190, 235 + offsetY + 9)
                    },
                };
            }

            // Must follow list creation: fills every entry's label and swaps the header for its
            // language-dependent texture.
            UpdateOptionsDisplayText();

            sword = new Animation(Loader.LoadTexture("Mapa/cursor"));
            // Frames are sixth-width slices of the sheet; idle holds frame 0 for five steps and
            // then plays frames 1 to 5, while enfiando shows only frame 0.
            sword.AddAnimationC("idle", sword.spriteSheet.Width / 6, sword.spriteSheet.Height, new int[] { 0, 0, 0, 0, 0, 1, 2, 3, 4, 5 }, 6, Animation.LoopType.InfiniteLoop);
            sword.AddAnimationC("enfiando", sword.spriteSheet.Width / 6, sword.spriteSheet.Height, new int[] { 0 }, 6, Animation.LoopType.InfiniteLoop);

            sword.SetAnimation("idle", false);

            swordPosition = optionList[0].SelectionPosition;

            // Rotated a quarter turn counter-clockwise.
            sword.rotation = MathHelper.ToRadians(-90);

            // Places the cursor to the left of, and slightly below, each entry's
            // SelectionPosition.
            swordOffset = new Vector2(-38, 8);
            appearing = true;
            // The first row starts selected, matching the cursor position set above.
            optionList[0].OnSelect();
        }

        /// <summary>
        /// Refreshes every entry's label and the header texture for the current language.
        /// </summary>
        void UpdateOptionsDisplayText()
        {
            foreach (OptionClass opt in optionList)
            {
                opt.UpdateDisplayText();
            }
            header.texture = Loader.LoadTexture(LanguageManager.GetLanguageDependentFileName("Menu/Controles/controles_titulo"));
        }

        public override void Update(GameTime gameTime)
        {
            sword.Update();

            if (!changingACommand)
            {
                // The current row's SelectedFirst is captured before any move and written onto the
                // new row at the end, so moving between ControlChanger rows keeps the same side
                // chosen; moving from a button onto a row sets it to false.
                bool auxFirst = false;
                if (optionList[optionIndex] is ControlChanger)
                    auxFirst = (optionList[optionIndex] as ControlChanger).SelectedFirst;

                if (Controller.KeyPressed(KeyAction.Command.DOWN))
                {
                    optionList[optionIndex].OnDeselect();
                    // With 16 entries, rows 0 to 11 step down, row 12 goes to Apply at 13, and any
                    // button (13, 14 or 15) wraps to row 0.
                    if (optionIndex <= optionList.Count - 4)
                        optionIndex++;
                    else
                        optionIndex = 0;

                    // Every navigation branch except Back plays the Selection sound at 0.45
                    // volume.
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }
                else if (Controller.KeyPressed(KeyAction.Command.UP))
                {
                    optionList[optionIndex].OnDeselect();
                    // Row 0 wraps to Cancel (15); from any button UP returns to the last row (12);
                    // otherwise it moves one row up.
                    if (optionIndex == 0)
                        optionIndex = optionList.Count - 1;
                    else if (optionIndex == optionList.Count - 1 || optionIndex == optionList.Count - 2 || optionIndex == optionList.Count - 3)
                        optionIndex = optionList.Count - 4;
                    else
                        optionIndex--;

                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }
                else if (Controller.KeyPressed(KeyAction.Command.LEFT) && (optionIndex == optionList.Count - 1 || optionIndex == optionList.Count - 2))
                {
                    // LEFT or RIGHT only acts in the button row; on a ControlChanger row none of
                    // these branches match. These branches select the new entry at once, unlike UP
                    // and DOWN.
                    optionList[optionIndex].OnDeselect();
                    optionIndex--;
                    optionList[optionIndex].OnSelect();
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }
                else if (Controller.KeyPressed(KeyAction.Command.LEFT) && optionIndex == optionList.Count - 3)
                {
                    optionList[optionIndex].OnDeselect();
                    // From Apply (13), LEFT wraps round to Cancel (15).
                    optionIndex+=2;
                    optionList[optionIndex].OnSelect();
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }
                else if (Controller.KeyPressed(KeyAction.Command.RIGHT) && (optionIndex == optionList.Count - 2 || optionIndex == optionList.Count - 3))
                {
                    optionList[optionIndex].OnDeselect();
                    optionIndex++;
                    optionList[optionIndex].OnSelect();
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }
                else if (Controller.KeyPressed(KeyAction.Command.RIGHT) && optionIndex == optionList.Count - 1)
                {
                    optionList[optionIndex].OnDeselect();
                    // From Cancel (15), RIGHT wraps round to Apply (13).
                    optionIndex-=2;
                    optionList[optionIndex].OnSelect();
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }
                else if (Controller.IsBackPressed() && optionIndex != optionList.Count - 1)
                {
                    // Back from any entry but Cancel moves the cursor to Cancel, with no sound.
                    optionList[optionIndex].OnDeselect();
                    optionIndex = optionList.Count - 1;
                    optionList[optionIndex].OnSelect();
                }

                // Brings the index back into 0 .. Count - 1 should it leave that range.
                optionIndex %= optionList.Count();

                if (optionIndex < 0)
                    optionIndex = optionList.Count() - 1;

                // UP and DOWN select the new entry only here, after the index has been brought
                // into range; the keys are tested again rather than selecting inside the branches
                // above.
                if (Controller.KeyPressed(KeyAction.Command.DOWN))
                    optionList[optionIndex].OnSelect();
                else if (Controller.KeyPressed(KeyAction.Command.UP))
                    optionList[optionIndex].OnSelect();

                if (optionList[optionIndex] is ControlChanger)
                    (optionList[optionIndex] as ControlChanger).SelectedFirst = auxFirst;
            }

            // Only the selected entry is updated, and it runs even while changingACommand is set.
            optionList[optionIndex].Update(gameTime);
            swordPosition = optionList[optionIndex].SelectionPosition;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // globalAlpha moves 10% of the way to the target each draw, so from 0 it reads 0.11,
            // 0.209, 0.298 and passes 1 after 23 frames; aiming past 1 and 0 lets it cross those
            // ends in a finite number of frames instead of only approaching them.
            if (appearing)
                globalAlpha = MathHelper.Lerp(globalAlpha, 1.1f, 0.1f);
            else
                globalAlpha = MathHelper.Lerp(globalAlpha, -0.1f, 0.1f);

            if (pause == null)
            {
                // Full-screen order: page background, fading village, the Handyman, then the left
                // half of the page background at half opacity and the left half of fakeFundo,
                // which cover the left side of everything drawn before.
                spriteBatch.Draw(pageBG, Vector2.Zero, Color.White);
                spriteBatch.Draw(vilaFundo, vilaFundoPos, Color.White * globalAlpha);
                handyman.animation.alpha = globalAlpha;
                // The Handyman is updated here with HeroGame.GameTime, since Update never touches
                // it.
                handyman.Update(HeroGame.GameTime);
                handyman.Draw(spriteBatch);
                spriteBatch.Draw(pageBG, Vector2.Zero, fakeFundoDrawRect, Color.White * 0.5f);
                spriteBatch.Draw(fakeFundo, Vector2.Zero, fakeFundoDrawRect, Color.White);
            }
            // The same fade value is applied to the panel, header and cursor.
            bg.alpha = globalAlpha;
            header.alpha = globalAlpha;
            sword.alpha = globalAlpha;
            bg.Draw(spriteBatch);
            header.Draw(spriteBatch);

            sword.Draw(spriteBatch, swordPosition + swordOffset);
            // Entries are drawn last, on top of the panel and cursor, each with the shared fade
            // value.
            for (int i = 0; i < optionList.Count(); i++)
                optionList[i].Draw(spriteBatch, globalAlpha);
        }
    }
}
