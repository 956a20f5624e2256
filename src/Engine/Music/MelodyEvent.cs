/*
 * Wraps one melody clip of the level music, its subtitles and its side effects. The constructor
 * registers a non-looping 2D sound and prepares the first subtitle found for the current language,
 * with one colour per line. If there is no subtitle and the level is world 8 stage 3, it builds a
 * looping sprite animation instead. TryPlay starts the sound, hooks the static end callback, makes
 * this the manager's current event and applies its comma-separated tags. The static onEndedSwitch
 * and resetHarmonyOnEnd are shared by all instances: tags set them and the end callback consumes
 * them. DrawSubtitles reads the channel position each frame to pick what to draw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BmFont;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using MelneTia.src.FMOD;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Color = Microsoft.Xna.Framework.Color;
using Path = System.IO.Path;

namespace MelneTia.Engine.Music
{
	internal class MelodyEvent
	{
		public uint entryPoint;
		private int loopPointIndex = -1;

		public Channel melodyChannel;
		public string name;
		public string soundName;

		public List<Switch> switchList = new List<Switch>();

		public string harmonyID;
		public bool triggered;

		public string tags;

		public Color[] color;
		/// <summary>
		/// Kept in a field so the delegate handed to FMOD stays reachable while the channel can
		/// still call it.
		/// </summary>
		private CHANNELCONTROL_CALLBACK callback;
		private MusicInfo.PreparedSubtitle subtitle;


		/// <summary>
		/// Static and shared by every melody event, so only the switch from the most recent "end"
		/// tag is tracked; the END callback sets it true.
		/// </summary>
		private static Switch onEndedSwitch;
		/// <summary>
		/// Static one-shot flag set by the "resetHarmonyOnEnd" tag and cleared by the END callback
		/// after it clears nextHarmonyID.
		/// </summary>
		private static bool resetHarmonyOnEnd = false;

		private Animation legendabidi;

		private bool changedSubtitle;
		private FontRenderer font;

		public MelodyEvent(string name, string soundpath, int loopPointIndex, uint entryPoint, FontRenderer font)
		{
			this.font = font;
			this.loopPointIndex = loopPointIndex;
			this.entryPoint = entryPoint;
			// The file name without its extension is the key the sound is registered under and
			// later played by, e.g. "Music/Intro.ogg" gives "Intro".
			this.soundName = Path.GetFileNameWithoutExtension(soundpath);
			var sound = SoundManager.CreateSound(this.soundName, soundpath,
				MODE.LOOP_OFF | MODE._2D | MODE.LOWMEM);


			this.name = name;
			var subtitles = LanguageManager.GetLanguageDependentSubtitles(MusicManager.Self.info, name);
			if (subtitles.Any())
			{
				// Only the first matching subtitle is used.
				subtitle = new MusicInfo.PreparedSubtitle(subtitles.First(), font);
				var maxIndex = subtitle.subTitlesLines.Count;
				// Parallel to subTitlesLines: DrawSubtitles picks a colour by the line's index in
				// that list.
				color = new Color[maxIndex];
				for (int i = 0; i < maxIndex; i++)
				{
					var line = subtitle.subTitlesLines[i];
					color[i] = new Color(line.R, line.G, line.B);
				}
			}
			Trace.WriteLineIf(!subtitles.Any(), "ERROR: Cound't find a subtitle match for event: " + name);

			if (!subtitles.Any())
			{
				if (Sandbox.Self.currentWorld == 8 && Sandbox.Self.currentStage == 3)
				{
					legendabidi = new Animation(Loader.LoadTexture(
							LanguageManager.GetLanguageDependentFileName("Objects/legendabidi"),
						Loader.ContentGroup.LEVEL));
					// Each clip plays once and its completion callback picks the next, forming two
					// cycles: part1, ender8, part2, ender9 and back to part1; part3, ender16,
					// part4, ender17 and back to part3. "clean" has no follow-up.
					legendabidi.AddAnimationC("part1", 227, 33, new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, 3,
						Animation.LoopType.LoopOnce,
						0, 0, 0, 0, () => { legendabidi.SetAnimation("ender8"); });

					legendabidi.AddAnimationC("ender8", 227, 33, new[] { 8 }, 77, Animation.LoopType.LoopOnce, 0, 0, 0, 0,
						() => { legendabidi.SetAnimation("part2"); });

					legendabidi.AddAnimationC("part2", 227, 33, new[] { 5, 6, 7 }, 3, Animation.LoopType.LoopOnce, 0, 0, 0,
						0, () => { legendabidi.SetAnimation("ender9"); });

					legendabidi.AddAnimationC("ender9", 227, 33, new[] { 8 }, 77, Animation.LoopType.LoopOnce, 0, 0, 0, 0,
						() => { legendabidi.SetAnimation("part1"); });
					legendabidi.AddAnimationC("part3", 227, 33, new[] { 9, 10, 11, 12, 13, 14, 15 },
						3, Animation.LoopType.LoopOnce, 0, 0, 0, 0, () => { legendabidi.SetAnimation("ender16"); });
					legendabidi.AddAnimationC("ender16", 227, 33, new[] { 16 }, 77, Animation.LoopType.LoopOnce, 0, 0, 0, 0,
						() => { legendabidi.SetAnimation("part4"); });
					legendabidi.AddAnimationC("part4", 227, 33, new[] { 13, 14, 15 }, 3, Animation.LoopType.LoopOnce, 0, 0,
						0, 0, () => { legendabidi.SetAnimation("ender17"); });

					legendabidi.AddAnimationC("ender17", 227, 33, new[] { 16 }, 77, Animation.LoopType.LoopOnce, 0, 0, 0, 0,
						() => { legendabidi.SetAnimation("part3"); });
					legendabidi.AddAnimationC("clean", 227, 33, new[] { 18 }, 77, Animation.LoopType.LoopOnce, 0, 0, 0, 0,
						null);
					// Only these two events start the animated cycle; every other event without
					// subtitles shows the static "clean" frame.
					if (name == "007" || name == "Papafala")
					{
						legendabidi.SetAnimation("part1");
					}
					else
					{
						legendabidi.SetAnimation("clean");
					}
				}
			}
		}

		public void Update()
		{
		}

		/// <summary>
		/// Invoked by FMOD for channel events; only END does anything. It starts the next queued
		/// obligatory event, sets the tracked end switch, and clears the next harmony once if
		/// requested. It always returns OK.
		/// </summary>
		public static RESULT ChannelCallback(IntPtr channelraw, CHANNELCONTROL_TYPE controltype,
			CHANNELCONTROL_CALLBACK_TYPE type,
			IntPtr commanddata1, IntPtr commanddata2)
		{
			if (type == CHANNELCONTROL_CALLBACK_TYPE.END)
			{
				if (MusicManager.Self.obrigarotyPlay.Count > 0)
				{
					MusicManager.Self.TryPlayNextEvent();
				}
				if (onEndedSwitch != null)
				{
					onEndedSwitch.value = true;
				}

				if (resetHarmonyOnEnd)
				{
					MusicManager.Self.nextHarmonyID = "";
					resetHarmonyOnEnd = false;
				}
			}
			return RESULT.OK;
		}

		public static void InitializeDSPs()
		{
		}

		public bool TryPlay()
		{
			// Refuses to start while another event plays, unless that event reports it is ending
			// within 200 of the manager's own time units.
			if (MusicManager.Self.eventIsPlaying && !MusicManager.Self.IsCurrentEventEnding(200))
			{
				return false;
			}
			{
				melodyChannel = SoundManager.PlaySound(soundName, false, ChannelGroupManager.MusicVoices);
				callback = ChannelCallback;
				melodyChannel.setCallback(callback);
				// One random pitch between 0.5 and 2 goes to both the base music and the melody,
				// so the two stay in tune with each other.
				if (Engine.Utils.AlienFireball.Enabled)
				{
					var randomPitch = RNG.NextFloat(.5f, 2);
					MusicManager.Self.musicBaseChannel.setPitch(randomPitch);
					melodyChannel.setPitch(randomPitch);
				}
				// The tags run after currentEvent is set, so their effects happen with this event
				// already current.
				MusicManager.Self.currentEvent = this;
				validateTags();
				return true;
			}
		}

		/// <summary>
		/// Tags look like "add:Intro,save:Flag1": each comma-separated part is a verb and an
		/// argument split on ':'. Unknown verbs are ignored. Every recognised verb reads the
		/// argument, so it needs text after the colon.
		/// </summary>
		private void validateTags()
		{
			if (!string.IsNullOrEmpty(tags))
			{
				var parts = tags.Split(',');

				foreach (var part in parts)
				{
					var subPart = part.Split(':');
					switch (subPart[0])
					{
						case "add":
							MusicManager.Self.obrigarotyPlay.Add(MusicManager.Self.melodyEvents[subPart[1]]);
							break;

						case "remove":
							MusicManager.Self.obrigarotyPlay.Remove(MusicManager.Self.melodyEvents[subPart[1]]);
							break;

						case "save":
							Save.StageSave.saveInfo.globalSwitches.SetSwitch(subPart[1]);
							break;

						case "end":
							//ALERT: Dangerous, since the plac where the switch is set should dicatate if it is true or false, but since it removes the event in case of menu... this is needed
							if (onEndedSwitch != null && !onEndedSwitch.value)
							{
								onEndedSwitch.value = true;
							}
							// Only one end switch is tracked at a time. A later "end" tag replaces
							// it, after the previous one has been forced true.
							onEndedSwitch = SwitchManager.local.GetSwitch(subPart[1]);
							break;

						case "start":
							SwitchManager.local.SetSwitch(subPart[1]);
							break;

						case "cutscene":
							CutSceneManager.TriggerCutscene(subPart[1], Rectangle.Empty);
							break;

						case "turnOffSwitch":
							SwitchManager.local.SetSwitch(subPart[1], false);
							break;

						case "resetHarmonyOnEnd":
							// The flag is true only when the current language equals the argument,
							// so a non-matching language also clears an earlier setting.
							resetHarmonyOnEnd = LanguageManager.GetCurrentLanguage() == subPart[1];
							break;
					}
				}
			}
		}

		public void DrawSubtitles(SpriteBatch spritebatch, List<Texture2D> boxTextures)
		{
			if (!Save.CurrentOptions.usesSubtitles)
			{
				return;
			}
			
			if (subtitle != null)
			{
				uint position;
				// The position is in milliseconds and is compared with the subtitle timeIn and
				// timeOut values.
				melodyChannel.getPosition(out position, TIMEUNIT.MS);
				var line = FindSubtitle(position);

				// Gives -1 when no line is active, but it is only used inside the null check
				// below.
				int text = subtitle.subTitlesLines.IndexOf(line);
				if (line != null)
				{
					var bounds = Rectangle.Empty;
					bounds.Width = line.BigestMeasuredLineSize;
					// Centres the box on x=426. For example, a 200-pixel-wide line gives X=326.
					// Two or more lines start at y=310 and a single line at y=320, with 20 pixels
					// of height per line.
					bounds.X = 426 -  bounds.Width / 2;
					bounds.Y = line.lineDivided.Length > 1 ? 310 : 320;
					bounds.Height = 20 * line.lineDivided.Length;
					DrawBG(spritebatch, boxTextures, bounds);
					for (int i = 0; i < line.lineDivided.Length; i++)
					{
						int multiplierI = 320;
						if (line.lineDivided.Length > 1)
						{
							// Multi-line text steps down 21 pixels per line from 310, while single
							// lines sit at 320.
							multiplierI = 310 + 21 * i;
						}
						font.DrawText(spritebatch, new Vector2(437, multiplierI),
							line.lineDivided[i], color[text],
							FontRenderer.TextAlignment.Center);
					}
				}
			}
			else
			{

				if (Sandbox.Self.currentWorld == 8 && Sandbox.Self.currentStage == 3 && name == "Papafala")
				{
					uint position;
					melodyChannel.getPosition(out position, TIMEUNIT.MS);

					// changedSubtitle makes the switch to part3 happen only once, the first time
					// the position passes 7000 ms. Past 10700 ms the animation is hidden.
					if (position > 7000 && !changedSubtitle)
					{
						changedSubtitle = true;
						legendabidi.SetAnimation("part3");
					}
				
					if (position > 10700)
					{
						legendabidi.alpha = 0;
					}
				}

				// legendabidi is only built for world 8 stage 3, so other events without subtitles
				// draw nothing. Update runs here, so the animation advances once per draw.
				if (legendabidi != null)
				{
					legendabidi.Update();
					legendabidi.DrawCentered(spritebatch, new Vector2(330, 320));
				}
			}
		}

		/// <summary>
		/// Linear search with strict bounds. For a line with timeIn 1000 and timeOut 3000, position
		/// 1000 finds nothing and 1001 finds the line. If lines overlap, the earliest in the list
		/// wins.
		/// </summary>
		private MusicInfo.PreparedSubtitleLine FindSubtitle(uint currentPosition)
		{
			var indexMax = subtitle.subTitlesLines.Count;
			for (int i = 0; i < indexMax; i++)
			{
				var line = subtitle.subTitlesLines[i];
				if (currentPosition > line.timeIn && currentPosition < line.timeOut)
				{
					return line;
				}
			}
			return null;
		}

		/// <summary>
		/// Draws the translucent box behind the subtitle text.
		/// </summary>
		private void DrawBG(SpriteBatch spriteBatch, List<Texture2D> textures, Rectangle area)
		{
			if (!Save.CurrentOptions.usesSubtitles)
			{
				return;
			}
				
			// The box is hidden while a cutscene shows cinema bars.
			if ((CutSceneManager.onCutScene && CutSceneManager.CurrentCutScene.ShowCinemaBars))
			{
				return;
			}
			// Moves the box 4 pixels left and 2 pixels up, adding padding around the text.
			area.X -= 4;
			area.Y -= 2;
			var position = area.Location.ToVector2();

			int width = area.Width;
			// Subtracts the two 16-pixel corners. For example, a two-line box with height 40
			// leaves 8 pixels for the middle row.
			int height = area.Height - 32;
			float alpha = .40f;
			int cornerMid = 16;

			// Nine-slice drawing: textures 0 to 2 form the top row, 3 to 5 the middle row and 6 to
			// 8 the bottom row, so the list needs at least nine entries. The centre is tinted
			// black and the rest white, all at 40% alpha.
			spriteBatch.Draw(textures[0], position, Color.White * alpha);
			spriteBatch.Draw(textures[1], new Rectangle(position.intX() + cornerMid, position.intY(), width, cornerMid),
				Color.White * alpha);
			spriteBatch.Draw(textures[2], position + new Vector2(width + cornerMid, 0), Color.White * alpha);
			spriteBatch.Draw(textures[3], new Rectangle(position.intX(), position.intY() + cornerMid, cornerMid, height), Color.White * alpha);
			//center
			spriteBatch.Draw(textures[4], new Rectangle((int)position.X + cornerMid, (int)position.Y + cornerMid, width, height), Color.Black * alpha);
			spriteBatch.Draw(textures[5], new Rectangle(position.intX() + width + cornerMid, position.intY() + cornerMid, cornerMid, height), Color.White * alpha);

			spriteBatch.Draw(textures[6], new Rectangle(position.intX(), position.intY() + cornerMid + height, cornerMid, cornerMid),Color.White * alpha);
			spriteBatch.Draw(textures[7], new Rectangle(position.intX() + cornerMid, position.intY() + cornerMid + height, width, cornerMid),Color.White * alpha);
			spriteBatch.Draw(textures[8], new Rectangle(position.intX() + width  + cornerMid, position.intY() + cornerMid + height, cornerMid, cornerMid), Color.White * alpha);
		}
	}
}
