/*
 * Owns the in-level HUD: it builds the hero stats panel, the gold counter and each pop-out box,
 * publishes itself through the static Self, and forwards Update and Draw to all of them. Boxes are
 * kept in named fields, so other code can call their own methods, and also in hudParts, which
 * drives the per-frame loops. Dispose clears Self and the references.
 */
using System;
using System.Collections.Generic;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

namespace MelneTia.HUD
{
    class GameHud : IDisposable
    {
        public HeroHud heroHud = new HeroHud();
        public MoneyCounter money = new MoneyCounter();

        public List<HudPart> hudParts = new List<HudPart>();
        public NoteBox noteBox;
        public TokenBox tokenBox;
        public LifeBox lifeBox;
        public MusicBox musicBox;
        public EnergyBox energyBox;
        public HeartBox heartBox;
        public LetterBox letterBox;

        public static GameHud Self;

        public GameHud()
        {
            Self = this;
            // Each TraceStopWatchMark prints the time since the previous mark and restarts the
            // watch, so the log shows how long each part took to construct.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            heroHud = new HeroHud();
            TraceStopWatchMark(sw, "|- HeroHud Initialized");

            noteBox = new NoteBox();
            TraceStopWatchMark(sw, "|- NoteBox Initialized");

            letterBox = new LetterBox();
            TraceStopWatchMark(sw, "|- LetterBox Initialized");

            tokenBox = new TokenBox();
            TraceStopWatchMark(sw, "|- TokenBox Initialized");

            lifeBox = new LifeBox();
            TraceStopWatchMark(sw, "|- LifeBox Initialized");

            musicBox = new MusicBox();
            TraceStopWatchMark(sw, "|- MusicBox Initialized");

            energyBox = new EnergyBox();
            TraceStopWatchMark(sw, "|- EnergyBox Initialized");

            heartBox = new HeartBox();
            TraceStopWatchMark(sw, "|- HeartBox Initialized");

            // ConsumablesHud has no field of its own and is reachable only through hudParts.
            hudParts.Add(new ConsumablesHud());
            TraceStopWatchMark(sw, "|- ConsumablesHud Initialized");

            // Insertion order is draw order, so later boxes are drawn over earlier ones.
            hudParts.Add(noteBox);
            hudParts.Add(letterBox);
            hudParts.Add(tokenBox);
            hudParts.Add(lifeBox);
            hudParts.Add(musicBox);
            hudParts.Add(energyBox);
            hudParts.Add(heartBox);
        }

        private static void TraceStopWatchMark(Stopwatch sw, string message)
        {
            // Start has no effect on a watch that is already running; the Restart after printing
            // is what resets the count.
            sw.Start();
            Console.WriteLine(string.Format("{0} in: {1}ms", message, sw.ElapsedMilliseconds));
            sw.Restart();
        }

        public void Update()
        {
            heroHud.Update();
            money.Update();
            // Walking from the end keeps the loop correct if a part's Update removes that part
            // from the list.
            for (int i = hudParts.Count - 1; i >= 0; i--)
            {
                hudParts[i].Update();
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            // HideHUD suppresses drawing only; Update keeps running, so counters and tweens still
            // advance while the HUD is hidden.
            if (!HeroGame.HideHUD)
            {
                heroHud.Draw(spriteBatch);
                money.Draw(spriteBatch);
                foreach (HudPart p in hudParts)
                {
                    p.Draw(spriteBatch);
                }
            }
        }

        public void Dispose()
        {
            Self = null;
            this.heroHud = null;
            this.hudParts = null;
            this.noteBox = null;
            this.letterBox = null;
            this.tokenBox = null;
            this.lifeBox = null;
            this.musicBox = null;
            this.energyBox = null;
            this.heartBox = null;
        }
    }
}
