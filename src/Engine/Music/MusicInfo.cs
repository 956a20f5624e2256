/*
 * Holds one level's deserialized music data: loop areas, event groups with their trigger areas,
 * event definitions and subtitles per language. MusicInfo.Initialize resolves each group's
 * override rectangles from named scene objects. EventGroup.Initialize reorders areas into four
 * fixed slots. EventArea.Trigger chooses what plays when an area fires, checking in turn the
 * obligatory queue, a regular sub-event, sandbox scripted events and generic "GEN" sub-events. The
 * PreparedSubtitle types turn raw lines into '#'-split, measured text for drawing.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using MelneTia.Objects.Events.Music;
using MelneTia.Scenes;
using MelneTia.src.FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Music
{
	public class MusicInfo
	{
		public VolumeMixer.MixerSet mixer;

		public List<LoopAreaInfo> loopAreaInfo = new List<LoopAreaInfo>();

		public List<EventGroup> eventGroupList = new List<EventGroup>();

		public List<EventInfo> eventInfo = new List<EventInfo>();
		public List<GenericEventInfo> genericEventInfo = new List<GenericEventInfo>();

		public List<Subtitle> subtitleInfo = new List<Subtitle>();
		public List<SubtitleGroup> subtitleGroups = new List<SubtitleGroup>();


		// Groups the areas where events can trigger
		public class EventGroup
		{
			public int ID;
			public List<EventArea> eventAreas;
			//Overrides collision rectangles by the ones provided
			public string overrideRectangles;
			/// <summary>
			/// Not serialized; MusicInfo.Initialize builds it at runtime.
			/// </summary>
			[NonSerialized]
			public List<Rectangle> rectangleList;

			/// <summary>
			/// Rebuilds eventAreas as four slots from each area's 1-based index list. An index of
			/// "1,3" puts the same area in slots 0 and 2. Areas with an empty index are dropped,
			/// and unused slots stay null. Index values must be from 1 to 4.
			/// </summary>
			public void Initialize()
			{
				var temp = new EventArea[4];
				foreach (EventArea item in eventAreas)
				{
					if (item.index != "")
					{
						var indexes = item.index.Split(',');
						foreach (string a in indexes)
						{
							var ind = int.Parse(a) - 1;
							temp[ind] = item;
							temp[ind].parentGroup = this;
						}
					}
				}

				eventAreas = temp.ToList();
			}
		}

		public class EventArea
		{
			public string index;

			public List<SubEvent> subEventList;

			[NonSerialized]
			public EventGroup parentGroup;

			public void Trigger(int n)
			{
				//Fail-Proof
				if (subEventList.Count > n || Sandbox.Self.scriptedEvents.canPlayScriptedEvents() || MusicManager.Self.obrigarotyPlay.Count > 0)
				{
					// True only when this area has a sub-event at position n.
					bool isScriptedEvent = subEventList.Count > n;
					var musicSheetID = "";

					// Drains the obligatory queue. The head plays only if all its switches are
					// true; otherwise it is discarded and the next is tried. The loop stops once
					// something is playing.
					while (MusicManager.Self.obrigarotyPlay.Count > 0 && !MusicManager.Self.eventIsPlaying)
					{
						var allValid = true;
						foreach (var item in MusicManager.Self.obrigarotyPlay[0].switchList)
						{
							var switchValue = item.value;
							if (!switchValue)
							{
								allValid = false;
								break;
							}
						}

						if (allValid)
						{
							var oldHarmony = MusicManager.Self.obrigarotyPlay[0].harmonyID;
							MusicManager.Self.playMenodySetNextHarmony(MusicManager.Self.obrigarotyPlay[0], oldHarmony);
							// The switch name is "Event" plus the event name, e.g. "EventIntro".
							SwitchManager.local.SetSwitch("Event" + MusicManager.Self.obrigarotyPlay[0].name);
							MusicManager.Self.obrigarotyPlay.RemoveAt(0);
							return;
						}
						else
						{
							MusicManager.Self.obrigarotyPlay.RemoveAt(0);
						}
					}

					// Regular sub-events are held back while high-priority scripted events are
					// pending.
					if (isScriptedEvent && subEventList[n].eventID != "GEN" && !Sandbox.Self.scriptedEvents.canPlayHighPriorityScriptedEvents())
					{
						foreach (var item in subEventList[n].switchList)
						{
							var switchValue = item.value;
							if (!switchValue)
							{
								// Any false switch skips to the next sub-event. The recursion ends
								// once n passes the list and the outer checks fail.
								Trigger(n + 1);
								return;
							}
						}

						musicSheetID = subEventList[n].musicID;
						musicSheetID = GimmickManager.VerifyVariation(musicSheetID);


						var eventID = subEventList[n].eventID;
						MusicManager.Self.playMenodySetNextHarmony(MusicManager.Self.melodyEvents[subEventList[n].eventID], musicSheetID);
						SwitchManager.local.SetSwitch("Event" + eventID);

						// Removes the played event once from every area in the group, searching
						// from the end, so sibling areas cannot retrigger it.
						foreach (var item in parentGroup.eventAreas)
						{
							for (int i = item.subEventList.Count - 1; i >= 0; i--)
							{
								if (item.subEventList[i].eventID == eventID)
								{
									item.subEventList.RemoveAt(i);
									break;
								}
							}
						}
					}
					else
					{
						if (Sandbox.Self.scriptedEvents.canPlayScriptedEvents())
						{
							MelodyEvent a;
							string oldHarmony;
							Sandbox.Self.scriptedEvents.GetScriptedEventToPlay(out a, out oldHarmony);
							MusicManager.Self.playMenodySetNextHarmony(a, oldHarmony);
							SwitchManager.local.SetSwitch("Event" + a.name);


						}
						else if (isScriptedEvent && subEventList[n].eventID == "GEN" && !Engine.Core.CutSceneManager.onCutScene)
						{
							// Generic events are suppressed during cutscenes.
							musicSheetID = subEventList[n].musicID;
							musicSheetID = GimmickManager.VerifyVariation(musicSheetID);

							MelodyEvent melody = null;
							MusicManager.Self.TryGetGeneric(out melody, musicSheetID);
							var eventID = subEventList[n].eventID;
							MusicManager.Self.playMenodySetNextHarmony(melody, musicSheetID);
							// If no generic melody was found, the switch set is just "Event".
							SwitchManager.local.SetSwitch("Event" + melody?.name);

							// Removes the first "GEN" entry with the same music ID from each area
							// of the group.
							foreach (var item in parentGroup.eventAreas)
							{
								for (int i = 0; i < item.subEventList.Count; i++)
								{
									if (item.subEventList[i].eventID == "GEN" &&
										item.subEventList[i].musicID == musicSheetID)
									{
										item.subEventList.RemoveAt(i);
										break;
									}
								}
							}
						}
					}



				}
			}
		}

		public class Subtitle
		{
			public string eventID;
			public List<SubtitleLine> subTitlesLines;
		}

		public class SubtitleGroup
		{
			public string Language;
			public List<Subtitle> Subtitles;
		}

		/// <summary>
		/// Times are milliseconds of channel position. Colour defaults to white.
		/// </summary>
		public class SubtitleLine
		{
			public string lineText;
			public int timeIn;
			public int timeOut;
			public byte R = 255, G = 255, B = 255;
		}


		public class PreparedSubtitle
		{
			public string eventID;
			public List<PreparedSubtitleLine> subTitlesLines = new List<PreparedSubtitleLine>();

			public PreparedSubtitle(Subtitle subtitle, BmFont.FontRenderer font)
			{
				eventID = subtitle.eventID;
				var maxIndex = subtitle.subTitlesLines.Count;

				for (int i = 0; i < maxIndex; i++)
				{
					subTitlesLines.Add(new PreparedSubtitleLine(subtitle.subTitlesLines[i], font));
				}
			}
		}

		/// <summary>
		/// '#' in lineText marks a line break, so "Hello#World" gives two lines. The widest
		/// measured line sets the subtitle box width.
		/// </summary>
		public class PreparedSubtitleLine
		{
			public string[] lineDivided;
			public int timeIn;
			public int timeOut;
			public byte R, G, B;

			public int BigestMeasuredLineSize;

			public PreparedSubtitleLine(SubtitleLine subLine, BmFont.FontRenderer font)
			{
				timeIn = subLine.timeIn;
				timeOut = subLine.timeOut;
				R = subLine.R;
				G = subLine.G;
				B = subLine.B;

				lineDivided = subLine.lineText.Split('#');

				var maxIndex = lineDivided.Length;

				for (int i = 0; i < maxIndex; i++)
				{
					var measuredString = font.MeasureString(lineDivided[i]);
					if (measuredString > BigestMeasuredLineSize)
					{
						// The cast truncates any fractional width.
						BigestMeasuredLineSize = (int)measuredString;
					}
				}
			}
		}

		public struct EventInfo
		{
			public string ID;
			public uint loop_area_ID;
			public uint entry_time;
			public uint duration;

		}

		public struct GenericEventInfo
		{
			public string eventTags;
			public string ID;
			public string melodies;


		}

		public struct LoopAreaInfo
		{
			public int ID;
			public List<int> times;
		}

		/// <summary>
		/// Each group's overrideRectangles is a comma-separated list of scene object names. The
		/// first name with no matching object stops the scan, and the rectangles found before it
		/// are kept.
		/// </summary>
		public void Initialize()
		{
			for (int i = 0; i < eventGroupList.Count; i++)
			{
				eventGroupList[i].rectangleList = new List<Rectangle>();
				var rectangleList = eventGroupList[i].overrideRectangles;
				if (!string.IsNullOrEmpty(rectangleList) && !string.IsNullOrWhiteSpace(rectangleList))
				{
					var splitterRectangles = eventGroupList[i].overrideRectangles.Split(',');
					for (int j = 0; j < splitterRectangles.Length; j++)
					{
						var ruler = Sandbox.Self.GetObjectByName<Object2D>(splitterRectangles[j]);
						if (ruler == null)
						{
							break;
						}

						// Bounds are recomputed before being copied, since the stored Rectangle is
						// a value taken at this moment.
						ruler.CalculateCollisionBounds();
						eventGroupList[i].rectangleList.Add(ruler.collisionBounds);
					}
				}
			}
		}
	}
}
