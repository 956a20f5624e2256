/*
 * Builds the scripted melody events for the current world and stage, ticks them every frame and
 * hands out the next one ready to play. The constructor picks a fixed event set by
 * Sandbox.Self.currentWorld and currentStage. Update drives every event's cooldown and checks. The
 * two canPlay methods report whether any event is ready. GetScriptedEventToPlay returns the first
 * flagged event's melody and harmony, then drops that event once it has used up its plays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Engine.Music.ScriptedEvents;

namespace MelneTia.Engine.Music
{
	class ScriptedEventsManager
	{
		Hero hero;
		/// <summary>
		/// List order is priority: GetScriptedEventToPlay takes the first flagged event it meets,
		/// so among ready events the one added earlier in the constructor wins.
		/// </summary>
		public List<ScriptedEvent> scriptedEvents;

		/// <summary>
		/// The branch is chosen by Sandbox.Self.currentWorld and currentStage, not by the world and
		/// act arguments, which only feed each event's content path. A world and stage pair with no
		/// branch, such as world 8, leaves the list empty and sets no switch.
		/// </summary>
		public ScriptedEventsManager(Hero hero, int world, int act)
		{
			this.hero = hero;
			scriptedEvents = new List<ScriptedEvent>();

			// Every event in this branch keeps the default eventCount of 1, so each loads a single
			// file with no number suffix and leaves after one play.
			if (Scenes.Sandbox.Self.currentWorld == 1 && Scenes.Sandbox.Self.currentStage == 1)
			{
				// World 1 stages 1 and 3 are the only branches that add a
				// DidntMoveAtBegginingOfStageEvent, and they are also the only ones that never set
				// the DidntMoveRemoved switch.
				scriptedEvents.Add(new DidntMoveAtBegginingOfStageEvent(hero, "GM Parado", world, act, new string[] { "M1V1" }));
				scriptedEvents.Add(new JumpingEvent(hero, "GM Pulo", world, act, new string[] { "M1V1" }));
				// The sword cue's harmony depends on the language: the "PT_BR" prefix gets M1V1
				// and any other prefix gets M5V1. The melody file itself already comes from the
				// language's own melodies folder.
				scriptedEvents.Add(new AttackingEvent(hero, "GM Espada", world, act, new string[] { LanguageManager.GetCurrentLanguagePrefix() == "PT_BR" ? "M1V1" : "M5V1" }));
				// InStateEvent takes a hero state name after the harmony array, here "take_cover",
				// and after that an optional eventCount.
				scriptedEvents.Add(new InStateEvent(hero, "GM Agachado", world, act, new string[] { "M1V1" }, "take_cover"));
				scriptedEvents.Add(new DefendingEvent(hero, "GM Defesa", world, act, new string[] { "M1V1" }));
				scriptedEvents.Add(new TripasCoracao(hero, "tripasCoracao", world, act, new string[] { "M3V1" }));
				scriptedEvents.Add(new GettingHitEvent(hero, "apanhar", world, act, new string[] { "M2V1" }));
				scriptedEvents.Add(new MoedaDeOuroEvent(hero, "moedaDeOuro", world, act, new string[] { "M1V1" }));
				scriptedEvents.Add(new InStateEvent(hero, "GM Ekilibrando", world, act, new string[] { "M5V1" }, "idle_almost_fall"));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Energia", world, act, new string[] { "M5V1" }));
				scriptedEvents.Add(new CobraNoBuracoEvent(hero, "GM Serpente no abismo", world, act, new string[] { "M5V1" }));
				scriptedEvents.Add(new PlataformaNaSerpenteEvent(hero, "GM Plataforma na serpente", world, act, new string[] { "M4V1" }));
				scriptedEvents.Add(new AndandoPraTrasEvent(hero, "GM Para Tras", world, act, new string[] { "M5V1" }));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado 2", world, act, new string[] { "M1V1" }));
				// The two IdleEvent2 entries have different names, so they load separate files and
				// stay as separate list entries.
				scriptedEvents.Add(new IdleEvent2(hero, "GM Parado 3", world, act, new string[] { "M1V1" }));
				scriptedEvents.Add(new IdleEvent2(hero, "GM Parado 4", world, act, new string[] { "M1V1" }));
			}
			else if (Scenes.Sandbox.Self.currentWorld == 1 && Scenes.Sandbox.Self.currentStage == 2)
			{
				// Every branch from here on sets the local DidntMoveRemoved switch to true, though
				// the line sits at a different place in each block.
				SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
				// The harmony array must hold at least eventCount IDs, because GetHarmony indexes
				// it by countPlays. Here the first play uses M7 with "GM Pulo 1.ogg" and the
				// second uses M16 with "GM Pulo 2.ogg".
				scriptedEvents.Add(new JumpingEvent(hero, "GM Pulo", world, act, new string[] { "M7", "M16" }, 2));
				scriptedEvents.Add(new InStateEvent(hero, "GM Agachado", world, act, new string[] { "M1", "M15" }, "take_cover", 2));
				scriptedEvents.Add(new AttackingEvent(hero, "GM Espada", world, act, new string[] { "M5" }));
				scriptedEvents.Add(new DefendingEvent(hero, "GM Defesa", world, act, new string[] { "M5", "M10" }, 2));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Energia", world, act, new string[] { "M7", "M9" }, 2));
				scriptedEvents.Add(new InStateEvent(hero, "GM Ekilibrando", world, act, new string[] { "M1", "M15" }, "idle_almost_fall", 2));
				scriptedEvents.Add(new DroppedItemEvent(hero, "GM Item", world, act, new string[] { "M1" }));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M15" }));
			}
			else if (Scenes.Sandbox.Self.currentWorld == 1 && Scenes.Sandbox.Self.currentStage == 3)
			{
				scriptedEvents.Add(new DidntMoveAtBegginingOfStageEvent(hero, "GM Parado No Inicio", world, act, new string[] { "M4" }));
				scriptedEvents.Add(new JumpingEvent(hero, "GM Pulo", world, act, new string[] { "M5", "M9" }, 2));
				scriptedEvents.Add(new InStateEvent(hero, "GM Agachado", world, act, new string[] { "M1", "M17" }, "take_cover", 2));
				scriptedEvents.Add(new AttackingEvent(hero, "GM Espada", world, act, new string[] { "M4", "M9" }, 2));
				scriptedEvents.Add(new DefendingEvent(hero, "GM Defesa", world, act, new string[] { "M1", "M9" }, 2));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Low life", world, act, new string[] { "M3" }));
				scriptedEvents.Add(new InStateEvent(hero, "GM Caindo", world, act, new string[] { "M4" }, "idle_almost_fall"));
				scriptedEvents.Add(new DroppedItemEvent(hero, "GM Item", world, act, new string[] { "M3" }));
				// Three plays with three IDs: the idle cue plays over M5, then M17, then M9, in
				// array order rather than sorted order.
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M5", "M17", "M9" }, 3));
			}
			else if (Scenes.Sandbox.Self.currentWorld == 2 && Scenes.Sandbox.Self.currentStage == 1)
			{
				SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
				scriptedEvents.Add(new JumpingEvent(hero, "GM Pulo", world, act, new string[] { "M5" }));
				scriptedEvents.Add(new InStateEvent(hero, "GM agachado", world, act, new string[] { "M3" }, "take_cover"));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Low life", world, act, new string[] { "M6" }));
				scriptedEvents.Add(new InStateEvent(hero, "GM Ekilibrando", world, act, new string[] { "M5" }, "idle_almost_fall"));
				scriptedEvents.Add(new CaindoDeBemAltoEvent(hero, "GM cair", world, act, new string[] { "M4" }));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M3", "M6" }, 2));
			}
			else if (Scenes.Sandbox.Self.currentWorld == 2 && Scenes.Sandbox.Self.currentStage == 2)
			{
				scriptedEvents.Add(new AttackingEvent(hero, "GM Ataque", world, act, new string[] { "M2" }));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
				scriptedEvents.Add(new JumpingEvent(hero, "GM Pulo", world, act, new string[] { "M3" }));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Low life", world, act, new string[] { "M3" }));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M1", "M13", "M17" }, 3));
			}
			else if (Scenes.Sandbox.Self.currentWorld == 2 && Scenes.Sandbox.Self.currentStage == 3)
			{
				scriptedEvents.Add(new CaindoDeBemAltoEvent(hero, "GM Cair", world, act, new string[] { "M7", "M13" }, 2));
				scriptedEvents.Add(new InStateEvent(hero, "GM Ekilibrando", world, act, new string[] { "M3", "M13" }, "idle_almost_fall", 2));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Low life", world, act, new string[] { "M5", "M15" }, 2));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
				scriptedEvents.Add(new JumpingEvent(hero, "GM Pulo", world, act, new string[] { "M6", "M15" }, 2));
				// Six plays, so six numbered "GM Parado" files are loaded, and the event stays in
				// the list until its sixth pick.
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M1", "M4", "M11", "M14", "M15", "M17" }, 6));
			}
			else if (Scenes.Sandbox.Self.currentWorld == 3 && Scenes.Sandbox.Self.currentStage == 1)
			{
				scriptedEvents.Add(new AttackingEvent(hero, "GM Ataque", world, act, new string[] { "M3", "M6" }, 2));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Energia", world, act, new string[] { "M5", "M7" }, 2));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M2", "M4", "M8", "M7" }, 4));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 3 && Scenes.Sandbox.Self.currentStage == 2)
			{
				// These two four-play events are the only entries in this stage's list that have
				// no "GM" prefix, so their files are "Low Air 1.ogg" through "Low Air 4.ogg" and
				// "Got Air 1.ogg" through "Got Air 4.ogg".
				scriptedEvents.Add(new LowAirEvent(hero, "Low Air", world, act, new string[] { "M16", "M17", "M19", "M20" }, 4));
				scriptedEvents.Add(new JustGotAirEvent(hero, "Got Air", world, act, new string[] { "M13", "M14", "M19", "M20" }, 4));
				scriptedEvents.Add(new AttackingEvent(hero, "GM Ataque", world, act, new string[] { "M5" }));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M1", "M4" }, 2));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 3 && Scenes.Sandbox.Self.currentStage == 3)
			{
				scriptedEvents.Add(new InStateEvent(hero, "GM Agachado", world, act, new string[] { "M5", "M12" }, "take_cover", 2));
				scriptedEvents.Add(new DefendingEvent(hero, "GM Defesa", world, act, new string[] { "M8", "M12" }, 2));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
				scriptedEvents.Add(new LowHPEvent(hero, "GM Energia", world, act, new string[] { "M7", "M10" }, 2));
			}
			else if (Scenes.Sandbox.Self.currentWorld == 4 && Scenes.Sandbox.Self.currentStage == 1)
			{
				scriptedEvents.Add(new AttackingEvent(hero, "GM Ataque", world, act, new string[] { "M2", "M10" }, 2));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Energia", world, act, new string[] { "M5", "M11" }, 2));
				// Repeated IDs are allowed: four files still load, and plays one and two both use
				// M4 while plays three and four both use M9.
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M4", "M4", "M9", "M9" }, 4));
				scriptedEvents.Add(new JumpingEvent(hero, "GM Pulo", world, act, new string[] { "M1", "M11" }, 2));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 4 && Scenes.Sandbox.Self.currentStage == 2)
			{
				// The event name "025" becomes the file name, so this single-play event loads
				// "025.ogg" from the same folder as the others.
				scriptedEvents.Add(new Puzzle42CompletedEvent(hero, "025", world, act, new string[] { "M16" }));
				scriptedEvents.Add(new CaindoDeBemAltoEvent(hero, "GM Cair", world, act, new string[] { "M4", "M12", "M16" }, 3));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Energia", world, act, new string[] { "M5", "M12", "M14" }, 3));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M5", "M9", "M17" }, 3));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 4 && Scenes.Sandbox.Self.currentStage == 3)
			{
				// Six plays over six harmonies, from "Socket 1.ogg" with M10 to "Socket 6.ogg"
				// with M15. Because it is added first, it takes priority whenever it is flagged at
				// the same time as another event.
				scriptedEvents.Add(new Puzzle43EventManager(hero, "Socket", world, act, new string[] { "M10", "M11", "M12", "M13", "M14", "M15" }, 6));
				scriptedEvents.Add(new AttackingEvent(hero, "GM Ataque", world, act, new string[] { "M2", "M9", "M15" }, 3));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Energia", world, act, new string[] { "M2", "M11", "M14" }, 3));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M1", "M7", "M14" }, 3));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 5 && Scenes.Sandbox.Self.currentStage == 1)
			{
				scriptedEvents.Add(new CaindoDeBemAltoEvent(hero, "GM Cair", world, act, new string[] { "M1", "M11" }, 2));
				scriptedEvents.Add(new InStateEvent(hero, "GM Ekilibrando", world, act, new string[] { "M1", "M11" }, "idle_almost_fall", 2));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Energia", world, act, new string[] { "M3", "M9" }, 2));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M1", "M9" }, 2));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 5 && Scenes.Sandbox.Self.currentStage == 2)
			{
				scriptedEvents.Add(new AttackingEvent(hero, "GM Ataque", world, act, new string[] { "M5", "M15" }, 2));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Energia", world, act, new string[] { "M1", "M16" }, 2));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M6", "M15" }, 2));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 6 && Scenes.Sandbox.Self.currentStage == 1)
			{
				scriptedEvents.Add(new InStateEvent(hero, "GM Agachado", world, act, new string[] { "M1", "M16" }, "take_cover", 2));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Energia", world, act, new string[] { "M4", "M15" }, 2));
				scriptedEvents.Add(new FireSwordEvent(hero, "GM Espada de fogo", world, act, new string[] { "M1", "M15" }, 2));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M1", "M15" }, 2));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 6 && Scenes.Sandbox.Self.currentStage == 2)
			{
                // This stage only sets the switch and leaves the list empty, so both canPlay
                // checks return false and GetScriptedEventToPlay gives back null and an empty
                // string.
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 6 && Scenes.Sandbox.Self.currentStage == 3)
			{
				scriptedEvents.Add(new InStateEvent(hero, "GM Agachado", world, act, new string[] { "M5" }, "take_cover"));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Energia", world, act, new string[] { "M1" }));
				scriptedEvents.Add(new FireSwordEvent(hero, "GM Espada de fogo", world, act, new string[] { "M5" }));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M2" }));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 7 && Scenes.Sandbox.Self.currentStage == 1)
			{
				scriptedEvents.Add(new AttackingEvent(hero, "GM Ataque", world, act, new string[] { "M4", "M11", "M20" }, 3));
				scriptedEvents.Add(new LowHPEvent(hero, "GM Energia", world, act, new string[] { "M4", "M11", "M21" }, 3));
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M2", "M13", "M22" }, 3));
                    SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 7 && Scenes.Sandbox.Self.currentStage == 2)
			{
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 9 && Scenes.Sandbox.Self.currentStage == 1)
			{
				// Two plays on the same harmony, M5, each with its own numbered file.
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M5", "M5" }, 2));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 9 && Scenes.Sandbox.Self.currentStage == 2)
			{
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M1" }));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
			else if (Scenes.Sandbox.Self.currentWorld == 9 && Scenes.Sandbox.Self.currentStage == 3)
			{
				scriptedEvents.Add(new IdleEvent1(hero, "GM Parado", world, act, new string[] { "M13" }));
                SwitchManager.local.SetSwitch("DidntMoveRemoved", true);
			}
		}

		/// <summary>
		/// Each event's SuperUpdate either lowers a nonzero cooldown by one or, at zero, runs that
		/// event's own Update. A reset event therefore waits 960 calls of this method before it is
		/// checked again.
		/// </summary>
		public void Update(GameTime gameTime)
		{
			for (int i = 0; i < scriptedEvents.Count(); i++)
			{
				scriptedEvents[i].SuperUpdate(gameTime);
			}
		}
		/// <summary>
		/// Reports true if any event is flagged and off cooldown. An empty list gives false.
		/// </summary>
		public bool canPlayScriptedEvents()
		{
            for (int i = 0; i < scriptedEvents.Count; i++)
            {
                ScriptedEvent scriptedEvent = scriptedEvents[i];
				if (scriptedEvent.canBePlayed == true && scriptedEvent.cooldown == 0)
				{
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Same test as canPlayScriptedEvents, with the event's highPriority flag also required.
		/// </summary>
		public bool canPlayHighPriorityScriptedEvents()
		{
			for (int i = 0; i < scriptedEvents.Count; i++)
			{
				ScriptedEvent scriptedEvent = scriptedEvents[i];
				if (scriptedEvent.canBePlayed == true && scriptedEvent.cooldown == 0 && scriptedEvent.highPriority == true)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Selects an event on canBePlayed alone and does not look at cooldown or highPriority. At
		/// most one event is handed out per call, because the loop breaks after the first match.
		/// </summary>
		public void GetScriptedEventToPlay(out MelodyEvent melodyEvent, out string melodyMusicID)
		{
			// These defaults are what the caller gets when no event is flagged.
			melodyEvent = null;
			melodyMusicID = "";

			for (int i = 0; i < scriptedEvents.Count(); i++)
			{
				if (scriptedEvents[i].canBePlayed == true)
				{
					melodyEvent = scriptedEvents[i].melodyEvent;
					// The harmony must be read before CanBeRemoved, because CanBeRemoved
					// increments countPlays, the index GetHarmony uses. The melody reference is
					// also taken before CanBeRemoved swaps in the next one.
					melodyMusicID = GimmickManager.VerifyVariation(scriptedEvents[i].GetHarmony());
					// Worked example for eventCount 2. On the first pick, melody 1 and
					// HarmonyID[0] are returned, CanBeRemoved returns false, and the event is
					// reset with cooldown 960 and melody 2 queued. On the second pick, melody 2
					// and HarmonyID[1] are returned and the event is removed.
					if (scriptedEvents[i].CanBeRemoved())
					{
						// Removing at i shifts later entries down, but the break right after means
						// the loop never reads the shifted index.
						scriptedEvents.RemoveAt(i);
					}
					break;
				}
			}
		}
	}
}
