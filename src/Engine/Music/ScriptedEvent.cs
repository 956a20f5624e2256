/*
 * Represents one scripted melody cue for the hero. The constructor builds its .ogg path from
 * Content/Music/{world}/Act{act}/, the language melody folder and the event name. SuperUpdate
 * lowers cooldown by one per call and runs the overridable Update only once it reaches zero;
 * nothing here sets canBePlayed to true. The manager reads melodyEvent and GetHarmony, then calls
 * CanBeRemoved, which either ends the event or resets it and swaps in the next queued melody.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelneTia.Objects;
using MelneTia.Engine.Music.ScriptedEvents;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Music
{
	class ScriptedEvent
	{
		public Hero hero;
		string eventName;
		public MelodyEvent melodyEvent;
		public bool canBePlayed = false;
		public string[] HarmonyID;
		public int eventCount;
		public int countPlays;
		public bool highPriority;
		public int cooldown;
		int world, act;

		List<MelodyEvent> listMelodies = new List<MelodyEvent>();

		public ScriptedEvent(Hero hero, string eventName, int world, int act, string[] HarmonyIDs, int eventCount = 1, int initialCoolDown = 0)
		{
			this.world = world;
			this.act = act;
			this.eventName = eventName;
			this.HarmonyID = HarmonyIDs;
			this.hero = hero;
			this.eventCount = eventCount;

			StringBuilder path = new StringBuilder();
			path.Append("Content/Music/");
			path.Append(world);
			path.AppendFormat("/Act");
			path.Append(act);
			path.Append('/');
			path.Append(LanguageManager.GetMelodiesPath());
			path.Append(eventName);
			// With several plays, one melody is built per harmony ID, numbered from 1, as in "GM
			// Pulo 1.ogg" and "GM Pulo 2.ogg"; the first becomes current and the rest wait in
			// listMelodies.
			if (eventCount > 1)
			{
				for (int i = 1; i <= HarmonyIDs.Length; i++)
				{
					StringBuilder multiPath = new StringBuilder();
					multiPath.Append(path.ToString());
					multiPath.Append(' ');
					multiPath.Append(i);
					multiPath.Append(".ogg");
					MelodyEvent multiMelodyEvent = new MelodyEvent(eventName + " " + i.ToString(), multiPath.ToString(), 0, 0, Scenes.Sandbox.Self.subtitleFont);
					listMelodies.Add(multiMelodyEvent);
				}
				melodyEvent = listMelodies[0];
				listMelodies.RemoveAt(0);
			}
			else
			{
				path.Append(".ogg");
				melodyEvent = new MelodyEvent(eventName, path.ToString(), 0, 0, Scenes.Sandbox.Self.subtitleFont);
			}

			this.cooldown = initialCoolDown;

		}

		public void SuperUpdate(GameTime gameTime)
		{
			if (cooldown == 0)
			{
				Update(gameTime);
			}
			else
			{
				cooldown--;
			}
		}

		public virtual void Update(GameTime gameTime)
		{

		}

		/// <summary>
		/// Counts a play: with eventCount 2, the first call leaves countPlays at 1, resets the
		/// event and pops the next melody, and the second call reaches 2 and returns true.
		/// </summary>
		public virtual bool CanBeRemoved()
		{
			countPlays++;
			if (countPlays == eventCount)
			{
				return true;
			}
			else
			{
				ResetScriptedEvent();
				melodyEvent = listMelodies[0];
				listMelodies.RemoveAt(0);
				return false;
			}
		}
		public virtual void ResetScriptedEvent()
		{
			canBePlayed = false;
			cooldown = 60*16;
		}

		public string GetHarmony()
		{
			return HarmonyID[countPlays];
		}
	}
}
