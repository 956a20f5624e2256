/*
 * Plays the second meeting with Cid once per save, guarded by the 61_Cid switch in the current and
 * stage saves. After Cid wakes and the hero walks right, the base music fades out. A separate
 * recorded line from Cid then plays on the scene music group with a subtitle, and the base music
 * is restored at a fixed position. The static flag showGambiarraSubtitle links this instance's
 * timeline to the static DrawSubtitles, which needs no instance and draws the line while the flag
 * is set.
 */
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MelneTia.Save;

namespace MelneTia.Engine.Core
{
    class CutScene61CidBarbudo : Cutscene
    {
        private int offset;
        private Lever lever;
        private CidBarbudo cid;
        private float volume = 1f;
        /// <summary>
        /// Static so that DrawSubtitles, which has no instance, can read it. It is set when Cid's
        /// line starts and cleared when the music resumes.
        /// </summary>
        private static bool showGambiarraSubtitle;
        public CutScene61CidBarbudo(Rectangle area, string name)
            : base(area, name)
        {
            if (CurrentSave.saveInfo.globalSwitches.GetSwitch("61_Cid").value || StageSave.saveInfo.globalSwitches.GetSwitch("61_Cid").value)
            {
                cutSceneEnded = true;
                return;
            }
            CurrentSave.saveInfo.globalSwitches.SetSwitch("61_Cid", true);
            StageSave.saveInfo.globalSwitches.SetSwitch("61_Cid", true);
            uint ms;
            MusicManager.Self.musicBaseChannel.getPosition(out ms, FMOD.TIMEUNIT.MS);
            offset = (int)(MusicManager.Self.currentHarmony.duration - ((int)ms - (int)MusicManager.Self.currentHarmony.entry_time));
            // The lambda reads the cid field when it runs, not now. The assignment two lines below
            // is therefore in place as long as the event fires after the constructor.
            AddEvent(() => cid.ChangeState("wakingUp"), offset);
            hero.Velocity.X = 0;
            cid = Sandbox.Self.GetObjectByName<CidBarbudo>("Cid");
            AddEvent(moveHero, 9761 + offset, 13261 + offset);
            AddEvent(() =>
            {
                // Each call keeps 90% of the volume (1, 0.9, 0.81, 0.729 and so on) during the
                // window from 39252 + offset to 42252 + offset.
                volume = MathHelper.Lerp(volume, 0, .1f);
                MusicManager.Self.musicBaseChannel.setVolume(volume);
                if (volume <= 0)
                {
                    MusicManager.Self.musicBaseChannel.setPaused(true);
                }
            }, 28509 + offset + 10743, 28509 + offset + 13743);
            // The file path depends on the language folder from LanguageManager.GetMelodiesPath.
            // The sound is registered under the key cidlol, which the event below plays.
            SoundManager.CreateSound("cidlol", "Content/Music/6/Act1/" + LanguageManager.GetMelodiesPath() + "Cid2.ogg");
            AddEvent(() => {
                SoundManager.PlaySound("cidlol", false, ChannelGroupManager.SceneMusic);
                cid.ChangeState("talk");
                showGambiarraSubtitle = true;
            },40752 + offset);
            AddEvent(() => { cid.ChangeState("idleWokeUp"); }, 41752 + offset);
            AddEvent(() =>
            {
                showGambiarraSubtitle = false;
                MusicManager.Self.musicBaseChannel.setVolume(1f);
                // Resumes the base track at 8347 ms and full volume.
                MusicManager.Self.musicBaseChannel.setPosition((uint)8347f, FMOD.TIMEUNIT.MS);
                MusicManager.Self.musicBaseChannel.setPaused(false);
            }, 43252 + offset);
        }
        void moveHero()
        {
            if (hero.Position.X < 6764)
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            uint ms;
            MusicManager.Self.musicBaseChannel.getPosition(out ms, FMOD.TIMEUNIT.MS);
            
        }


        /// <summary>
        /// Draws Cid's translated Cid61response line when subtitles are enabled in the options and
        /// the flag is set. Text is centre-aligned at x 330. A single line sits at y 320; with
        /// several lines, line i would go at 310 + 21·i, for example 331 for the second.
        /// </summary>
        public static void DrawSubtitles(SpriteBatch spritebatch,BmFont.FontRenderer font)
        {
            if (!CurrentOptions.usesSubtitles)
                return;
            if (!showGambiarraSubtitle)
                return;

            string[] currentSubtitle = new string[1] { LanguageManager.GetNPCString("Cid61response") };
            Rectangle subtitleArea = Rectangle.Empty;

            for (int i = 0; i < currentSubtitle.Length; i++)
            {
                if (font.MeasureString(currentSubtitle[i]) > subtitleArea.Width)
                    subtitleArea.Width = (int)font.MeasureString(currentSubtitle[i]);
            }

            subtitleArea.X = 320 - subtitleArea.Width / 2;
            subtitleArea.Y = currentSubtitle.Length > 1 ? 320 - 10 : 320;
            subtitleArea.Height = 20 * currentSubtitle.Length;

            for (int i = 0; i < currentSubtitle.Length; i++)
            {

                int w = (int)font.MeasureString(currentSubtitle[i]);
                int j = 320;
                if (currentSubtitle.Length > 1)
                    j = 320 - 10 + 21 * i;
                font.DrawText(spritebatch, new Vector2(320 + 10, j), currentSubtitle[i], new Color(127, 197, 255), BmFont.FontRenderer.TextAlignment.Center);

            }
        }
    }

}
