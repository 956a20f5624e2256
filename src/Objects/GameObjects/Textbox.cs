/*
 * Shows a framed message box whose text is split on '|' into lines and sized from the widest line.
 * Update runs three phases in order: the frame grows over 30 updates, then the box either counts
 * down a timer with all text visible (timed) or reveals one character per update (untimed), then
 * on input, a switch, the timer or Disappear it fades the text, shrinks the frame and fades the
 * frame before setting kill. Draw builds the frame from corner and edge textures around a black
 * center, and shows text only once the frame has finished growing.
 */
using System;
using System.IO;
using System.Text;
using BmFont;
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static BmFont.FontRenderer;
using static MelneTia.Loader;

namespace MelneTia.Objects.GameObjects
{
	// Token: 0x02000137 RID: 311
	internal class Textbox : Object2D
	{
		// Token: 0x04000933 RID: 2355
		private Texture2D upLeft;

		// Token: 0x04000934 RID: 2356
		private Texture2D upRight;

		// Token: 0x04000935 RID: 2357
		private Texture2D downLeft;

		// Token: 0x04000936 RID: 2358
		private Texture2D downRight;

		// Token: 0x04000937 RID: 2359
		private Texture2D left;

		// Token: 0x04000938 RID: 2360
		private Texture2D right;

		// Token: 0x04000939 RID: 2361
		private Texture2D up;

		// Token: 0x0400093A RID: 2362
		private Texture2D down;

		// Token: 0x0400093B RID: 2363
		private Texture2D center;

		// Token: 0x0400093C RID: 2364
		private string[] texts;

		// Token: 0x0400093D RID: 2365
		private StringBuilder[] builders;

		// Token: 0x0400093E RID: 2366
		private FontRenderer.TextAlignment alignment;

		// Token: 0x0400093F RID: 2367
		private FontRenderer font;

		// Token: 0x04000940 RID: 2368
		public Action onEndText;

		// Token: 0x04000941 RID: 2369
		public bool timed;

		// Token: 0x04000942 RID: 2370
		public bool appearing;

		// Token: 0x04000943 RID: 2371
		public bool disappearing;

		// Token: 0x04000944 RID: 2372
		public bool reappearing;

		// Token: 0x04000945 RID: 2373
		private int reappearCounter;

		// Token: 0x04000946 RID: 2374
		private int appearCounter;

		// Token: 0x04000947 RID: 2375
		private int boxWidth;

		// Token: 0x04000948 RID: 2376
		private int boxHeight;

		// Token: 0x04000949 RID: 2377
		private Point targetSize = Point.Zero;

		// Token: 0x0400094A RID: 2378
		public int timer;

		// Token: 0x0400094B RID: 2379
		private int totalLength;

		// Token: 0x0400094D RID: 2381
		public float textAlpha;

		// Token: 0x0400094E RID: 2382
		public bool ignoreInput;

		// Token: 0x0400094C RID: 2380
		private int counter = -1;

		// Token: 0x04000950 RID: 2384
		public Switch cutsceneEndedTrigger;

		// Token: 0x1700019F RID: 415
		// (get) Token: 0x0600066A RID: 1642 RVA: 0x0002DBB7 File Offset: 0x0002BDB7
		public bool ScrollEnded
		{
			get
			{
				// counter starts at -1 and VerifyTextScroll appends the character at index
				// counter, so with "Hi|Yo" (totalLength 4) the last character shows when counter
				// is 3 and this turns true one call later, at 4.
				return counter >= totalLength;
			}
		}

		// Token: 0x0600066B RID: 1643 RVA: 0x00031A40 File Offset: 0x0002FC40
		public Textbox(string text, string textAlignment = "Left", bool timed = false, int spriteLayer = 4) : base(null)
		{
			// Frame opacity; when closing it drops by 0.095 per update, so 0.7 reaches zero after
			// 8 updates.
			alpha = 0.7f;
			this.timed = timed;
			if (timed)
			{
				// A timed box keeps its full text up for 180 updates after opening, then starts
				// closing by itself.
				timer = 180;
			}
			// Enum.Parse is case-sensitive here and throws if the string names no TextAlignment
			// member.
			alignment = (FontRenderer.TextAlignment) Enum.Parse(typeof(FontRenderer.TextAlignment), textAlignment);
			font = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));
			// Each '|' starts a new line; "A||B" yields an empty middle line that still adds
			// height.
			texts = text.Split('|');
			string[] array = texts;
			foreach (string text2 in array)
			{
				// Tracks the widest line in pixels, truncating the measured float.
				int num = (int) font.MeasureString(text2);
				if (num > targetSize.X)
				{
					targetSize.X = num;
				}
				// totalLength counts characters only, not the '|' separators, and bounds the
				// scroll in VerifyTextScroll.
				totalLength += text2.Length;
			}
			// One builder per line holds the characters revealed so far.
			builders = new StringBuilder[texts.Length];
			for (int j = 0; j < texts.Length; j++)
			{
				builders[j] = new StringBuilder();
			}
			// Widths above 164 pixels get 18 extra; for example 170 becomes 188, while 150 stays
			// 150.
			if (targetSize.X > 164)
			{
				targetSize.X = targetSize.X + 18;
			}
			// Inner height is 16 pixels per line, so 3 lines give 48.
			targetSize.Y = texts.Length * 16;
			upLeft = Loader.LoadTexture("Textbox/upLeft", Loader.ContentGroup.LEVEL);
			upRight = Loader.LoadTexture("Textbox/upRight", Loader.ContentGroup.LEVEL);
			up = Loader.LoadTexture("Textbox/up", Loader.ContentGroup.LEVEL);
			center = Loader.LoadTexture("pixel", Loader.ContentGroup.LEVEL);
			left = Loader.LoadTexture("Textbox/left", Loader.ContentGroup.LEVEL);
			right = Loader.LoadTexture("Textbox/right", Loader.ContentGroup.LEVEL);
			downLeft = Loader.LoadTexture("Textbox/downLeft", Loader.ContentGroup.LEVEL);
			downRight = Loader.LoadTexture("Textbox/downRight", Loader.ContentGroup.LEVEL);
			down = Loader.LoadTexture("Textbox/down", Loader.ContentGroup.LEVEL);
			this.spriteLayer = spriteLayer;
			// Boxes start opening; Update grows boxWidth and boxHeight from zero.
			appearing = true;
			SoundManager.CreateSound("Sound_Scroll", "Content/Sound/All/Sound_Scroll.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
		}

		// Token: 0x0600066C RID: 1644 RVA: 0x0002DBC8 File Offset: 0x0002BDC8
		public void Disappear()
		{
			// Update checks appearing before disappearing, so a close requested while opening
			// waits until the frame is full.
			disappearing = true;
		}

		// Token: 0x0600066D RID: 1645 RVA: 0x0002B183 File Offset: 0x00029383
		public override void CalculateCollisionBounds()
		{
		}

		// Token: 0x0600066E RID: 1646 RVA: 0x00031CFC File Offset: 0x0002FEFC
		public void CenterTextbox()
		{
			// Shifts Position left by half the target width and up 18 pixels per line beyond the
			// first; each call shifts again, so call it once after placing the box.
			Position.X -= targetSize.X / 2;
			Position.Y -= 18 * (texts.Length - 1);
		}

		// Token: 0x0600066F RID: 1647 RVA: 0x00031D48 File Offset: 0x0002FF48
		private void VerifyTextScroll()
		{
			// Reveals one character per call by mapping the flat counter to a line and an index
			// within it.
			if (counter < totalLength)
			{
				counter++;
				int num = counter;
				// Plays the scroll sound on characters 0, 5, 10 and so on.
				if (counter % 5 == 0)
				{
					SoundManager.PlaySceneSoundFX("Sound_Scroll", false).setVolume(0.35f);
				}
				for (int i = 0; i < builders.Length; i++)
				{
					if (num < texts[i].Length)
					{
						builders[i].Append(texts[i][num]);
						// Returning stops after one character; when counter equals totalLength the
						// loop ends without appending anything.
						return;
					}
					num -= texts[i].Length;
				}
			}
			else if (onEndText != null)
			{
				// Runs on every update once scrolling is done, not just once, until the box starts
				// closing.
				onEndText();
			}
		}

		// Token: 0x06000670 RID: 1648 RVA: 0x00031DDD File Offset: 0x0002FFDD
		public void SkipAppear()
		{
			// Jumps straight to full size; appearCounter is set to 60, so the closing branch
			// counts down 60 steps before the frame fades, against 30 after a normal opening.
			appearCounter = 60;
			appearing = false;
			boxWidth = targetSize.X;
			boxHeight = targetSize.Y;
		}

		// Token: 0x06000671 RID: 1649 RVA: 0x00031E08 File Offset: 0x00030008
		public override void Update(GameTime gameTime)
		{
			// Truncates the position to whole pixels each update.
			Position.X = (int) Position.X;
			Position.Y = (int) Position.Y;
			// Only untimed boxes that have finished opening react to input or to the switch.
			if (!timed && !appearing)
			{
				// Null when there is no sandbox or hero; null != true holds, so input then counts.
				bool? flag = Sandbox.Self?.hero?.animation.Is("collectingItem");

				// Select closes the box unless a switch is set or the hero is playing the
				// collectingItem animation.
				if (!ignoreInput && cutsceneEndedTrigger == null && Controller.IsSelectPressed() && flag != true)
				{
					disappearing = true;
				}
				// With a switch set, its value closes the box and Select is not read.
				if (!ignoreInput && cutsceneEndedTrigger != null && cutsceneEndedTrigger.value)
				{
					disappearing = true;
				}
			}
			if (appearing)
			{
				appearCounter++;
				// Eases size from 0 to target over 30 updates; appearCounter is left at 30 for the
				// closing branch to count down.
				boxWidth = (int) Tween.QuadEaseInOut(appearCounter, 0.0, targetSize.X, 30.0);
				boxHeight = (int) Tween.QuadEaseInOut(appearCounter, 0.0, targetSize.Y, 30.0);
				if (appearCounter == 30)
				{
					appearing = false;
				}
			}
			else if (disappearing)
			{
				// Closing runs in stages: text fades by 0.1 per update, then the frame shrinks as
				// appearCounter counts down, then frame alpha fades until kill is set.
				textAlpha = textAlpha.StepTowards(0f, 0.1f);
				if (textAlpha <= 0f)
				{
					if (appearCounter > 0)
					{
						appearCounter--;
						boxWidth = (int) Tween.QuadEaseInOut(appearCounter, 0.0, targetSize.X, 30.0);
						boxHeight = (int) Tween.QuadEaseInOut(appearCounter, 0.0, targetSize.Y, 30.0);
					}
					else
					{
						alpha -= 0.095f;
						if (alpha <= 0f)
						{
							kill = true;
						}
					}
				}
			}
			else
			{
				// Text fades in at 0.075 per update, reaching 1 in 14 updates.
				textAlpha = textAlpha.StepTowards(1f, 0.075f);
				if (timed)
				{
					timer--;
					if (timer <= 0)
					{
						disappearing = true;
					}
				}
				else
				{
					// Untimed boxes reveal one character per update in this phase.
					VerifyTextScroll();
				}
			}
			base.Update(gameTime);
		}

		// Token: 0x06000672 RID: 1650 RVA: 0x00032008 File Offset: 0x00030208
		public override void Draw(SpriteBatch spriteBatch)
		{
			// The frame border is 18 pixels: corners drawn at their own size, edges stretched over
			// boxWidth or boxHeight, and the center pixel tinted black, all scaled by alpha.
			spriteBatch.Draw(upLeft, Position, Color.White * alpha);
			spriteBatch.Draw(upRight, Position + new Vector2(boxWidth + 18, 0f), Color.White * alpha);
			spriteBatch.Draw(up, new Rectangle(Position.intX() + 18, Position.intY(), boxWidth, 18), Color.White * alpha);
			spriteBatch.Draw(left, new Rectangle(Position.intX(), Position.intY() + 18, 18, boxHeight), Color.White * alpha);
			spriteBatch.Draw(center, new Rectangle(Position.intX() + 18, Position.intY() + 18, boxWidth, boxHeight), Color.Black * alpha);
			spriteBatch.Draw(right, new Rectangle(Position.intX() + boxWidth + 18, Position.intY() + 18, 18, boxHeight), Color.White * alpha);
			spriteBatch.Draw(downLeft, new Rectangle(Position.intX(), Position.intY() + 18 + boxHeight, 18, 18), Color.White * alpha);
			spriteBatch.Draw(downRight, new Rectangle(Position.intX() + boxWidth + 18, Position.intY() + 18 + boxHeight, 18, 18), Color.White * alpha);
			spriteBatch.Draw(down, new Rectangle(Position.intX() + 18, Position.intY() + 18 + boxHeight, boxWidth, 18), Color.White * alpha);
			// Text appears only after opening; timed boxes draw whole lines, untimed ones draw
			// what the builders have revealed.
			if (!appearing)
			{
				if (timed)
				{
					switch (alignment)
					{
					case TextAlignment.Left:
						for (int k = 0; k < texts.Length; k++)
						{
							// Lines sit 18 pixels apart, starting 18 below the top and inset 20
							// from the left.
							font.DrawText(spriteBatch, Position + new Vector2(20f, 18 + 18 * k), texts[k], Color.White * textAlpha, TextAlignment.Left);
						}
						break;
					case TextAlignment.Center:
						for (int l = 0; l < texts.Length; l++)
						{
							font.DrawText(spriteBatch, Position + new Vector2(18 + boxWidth / 2, 18 + 18 * l), texts[l], Color.White * textAlpha, TextAlignment.Center);
						}
						break;
					case TextAlignment.Right:
						break;
					default:
						return;
					}
					return;
				}
				switch (alignment)
				{
				case TextAlignment.Left:
					for (int j = 0; j < texts.Length; j++)
					{
						font.DrawText(spriteBatch, Position + new Vector2(20f, 18 + 18 * j), builders[j].ToString(), Color.White * textAlpha, TextAlignment.Left);
					}
					break;
				case TextAlignment.Center:
					for (int i = 0; i < texts.Length; i++)
					{
						font.DrawText(spriteBatch, Position + new Vector2(11 + boxWidth / 2, 18 + 18 * i), builders[i].ToString(), Color.White * textAlpha, TextAlignment.Center);
					}
					break;
				case TextAlignment.Right:
					break;
				default:
					return;
				}
			}
		}
	}
}
