/*
 * Drives a stage's layered music: a looping FMOD base track, melody events played over it, and
 * sync points that decide when the next melody may start and when the base track jumps to another
 * harmony section. The constructor reads events.xml, registers sync points and melody sounds, and
 * picks a starting melody. SetupMusicChannel then starts the base channel and hooks
 * SyncPointCallback, and StartMusic unpauses it once the scene's EventBlocks exist. Each sync
 * point runs the static callback through Self: "VerifyNextMelody" points ask the event blocks for
 * a new melody and queue a transition, and harmony entry points carry out a queued jump by moving
 * loop points and position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Objects.Events.Music;

namespace MelneTia.Engine.Music
{
    /// <summary>
    /// Holds one stage's music state; the newest instance is reachable through Self, which the
    /// static FMOD callback relies on.
    /// </summary>
    class MusicManager
    {
        /// <summary>
        /// Optional melody for a stage's first entry, chosen by PlayStageDependentStartingMelodie
        /// and played by StartMusic.
        /// </summary>
        private MelodyEvent startMelodyEvent;

        /// <summary>
        /// Set by each constructor, so only the most recently built manager receives sync-point
        /// callbacks and debug drawing.
        /// </summary>
        public static MusicManager Self;
        private FMOD.DSP spectrumDSP;
        /// <summary>
        /// Keeps the delegate passed to FMOD referenced by this object, so the garbage collector
        /// does not reclaim it while native code still calls it.
        /// </summary>
        private FMOD.CHANNELCONTROL_CALLBACK callback;

        private string musicPath;
        public MusicInfo info;

        public FMOD.Sound musicBase;
        public FMOD.Channel musicBaseChannel;

        public List<MusicInfo.EventInfo> eventInfo;
        public MusicInfo.EventInfo currentHarmony;
        public string nextHarmonyID;

        public Switch StageEnded;
        private Switch switchMusicHasEnded;

        /// <summary>
        /// Milliseconds before each harmony entry at which the "VerifyNextMelody" sync point fires;
        /// the constructor sets it to 200 or 100 depending on world and stage.
        /// </summary>
        public uint verificationOffset;

        /// <summary>
        /// Melody sounds keyed by event ID, holding both sub-events from event groups and generic
        /// events; the first one registered under an ID is the one kept.
        /// </summary>
        public Dictionary<string, MelodyEvent> melodyEvents = new Dictionary<string, MelodyEvent>();
        public List<IdleLoopArea> idleLoopAreas = new List<IdleLoopArea>();

        public Dictionary<string, List<MelodyEvent>> eventLists = new Dictionary<string, List<MelodyEvent>>();


        public MelodyEvent currentEvent;

        /// <summary>
        /// True only when a current event exists and its melody channel reports that it is playing.
        /// </summary>
        public bool eventIsPlaying
        {
            get
            {
                if (currentEvent == null)
                    return false;

                bool isPlaying = false;
                currentEvent.melodyChannel.isPlaying(out isPlaying);
                return isPlaying;
            }
        }

        /// <summary>
        /// One FMOD sync point per millisecond position; AddSyncPoint uses these keys to avoid
        /// stacking two points at the same time.
        /// </summary>
        public Dictionary<uint, IntPtr> syncPoints = new Dictionary<uint, IntPtr>();
        public List<MelodyEvent> obrigarotyPlay = new List<MelodyEvent>();


        /// <summary>
        /// Static and shared by all managers; it is filled once, in 3x3 order (top row, middle row
        /// with a stretched center pixel, bottom row), and handed to the current event when
        /// subtitles are drawn.
        /// </summary>
        public static List<Texture2D> subBoxTextures = new List<Texture2D>();

        /// <summary>
        /// Comma-separated melody tags of the last generic event picked, so TryGetGeneric can avoid
        /// repeating them.
        /// </summary>
        public string lastTags = "";

        public List<EventBlock> _eventBlocks;

		public MusicManager(string musicPath)
		{
			Self = this;
			this.musicPath = musicPath;

			//Load static subtitleBox textures
			if (subBoxTextures == null || subBoxTextures.Count == 0)
			{
				subBoxTextures = new List<Texture2D>();
				subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/topLeft", Loader.ContentGroup.PERSISTENT));
				subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/top", Loader.ContentGroup.PERSISTENT));
				subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/topRight", Loader.ContentGroup.PERSISTENT));
				subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/left", Loader.ContentGroup.PERSISTENT));
				subBoxTextures.Add(Loader.LoadTexture("pixel", Loader.ContentGroup.PERSISTENT));
				subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/right", Loader.ContentGroup.PERSISTENT));
				subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/bottomLeft", Loader.ContentGroup.PERSISTENT));
				subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/bottom", Loader.ContentGroup.PERSISTENT));
				subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/bottomRight", Loader.ContentGroup.PERSISTENT));
			}


			this.StageEnded = SwitchManager.local.GetSwitch("ChangeStageTrigger");
            this.switchMusicHasEnded = SwitchManager.local.GetSwitch("musicHasEnded");


			// The base track loops by default; the "END" harmony in SyncPointCallback is the only
			// place that turns looping off.
			this.musicBase = SoundManager.CreateSound("base", "Content/" + musicPath + "base" + SoundExtention.ogg,
													FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);

			this.info = new MusicInfo();

			// If events.xml fails to load, the constructor logs the error and returns early, so no
			// sync points, melodies or base channel are set up.
			try
			{
				var ser = new XmlSerializer(typeof(MusicInfo));
				info = (MusicInfo)ser.Deserialize(new StreamReader("Content/" + musicPath + "events.xml"));
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				Console.WriteLine(ex);
				return;
			}

            foreach(MusicInfo.EventGroup grp in info.eventGroupList)
            {
                grp.Initialize();
            }

			this.eventInfo = info.eventInfo;

			HeroGame.Self.VolumeMixer.AddMixerSet(info.mixer);


			this.verificationOffset = 200;

			//Everything that needs transitions
			if (Sandbox.Self.currentWorld == 0)
				verificationOffset = 100;

			if (Sandbox.Self.currentWorld == 1 && Sandbox.Self.currentStage == 0)
				verificationOffset = 100;

			if (Sandbox.Self.currentWorld == 2 && Sandbox.Self.currentStage == 3)
				verificationOffset = 100;

			if (Sandbox.Self.currentWorld == 3)
				verificationOffset = 100;

			if (Sandbox.Self.currentWorld == 4)
				verificationOffset = 100;

			if (Sandbox.Self.currentWorld == 5 && Sandbox.Self.currentStage == 1)
				verificationOffset = 200;
            if (Sandbox.Self.currentWorld == 5 && Sandbox.Self.currentStage == 2)
                verificationOffset = 100;
            if (Sandbox.Self.currentWorld == 5 && Sandbox.Self.currentStage == 3)
                verificationOffset = 100;

            if (Sandbox.Self.currentWorld == 6)
                verificationOffset = 100;

            if (Sandbox.Self.currentWorld == 7)
                verificationOffset = 100;

            if (Sandbox.Self.currentWorld == 8)
                verificationOffset = 100;

            if (Sandbox.Self.currentWorld == 9)
                verificationOffset = 100;

            if (Sandbox.Self.currentWorld == 10)
                verificationOffset = 100;

            if (Sandbox.Self.currentWorld == 11)
                verificationOffset = 100;


            // Each harmony except INTRO gets two sync points: one at its entry time named by its
            // ID, and one named "VerifyNextMelody" offset milliseconds earlier, e.g. entry 5000
            // with offset 100 gives 4900. INTRO instead becomes the starting harmony.
            for (int i = 0; i < info.eventInfo.Count; i++)
			{
				if (info.eventInfo[i].ID != "INTRO")
				{
					this.AddSyncPoint(info.eventInfo[i].ID, info.eventInfo[i].entry_time);
					this.AddSyncPoint("VerifyNextMelody", info.eventInfo[i].entry_time - verificationOffset);
				}
				else
				{
					this.currentHarmony = info.eventInfo[i];
				}
			}

			// Falls back to the first listed harmony when no INTRO was found and currentHarmony
			// still has zero duration.
			if (currentHarmony.duration == 0 && info.eventInfo.Count > 0)
				this.currentHarmony = info.eventInfo[0];



			for (int i = 0; i < info.eventGroupList.Count; i++)
			{
				// Duplicate IDs are removed per group: a repeated eventID within the same group is
				// skipped after Initialize, while the same ID in another group is still processed
				// and then dropped by the melodyEvents check.
				var knownEvents = new Dictionary<string, SubEvent>();
				// Reads four event areas from every group.
				for (int j = 0; j < 4; j++)
				{
					foreach (SubEvent subEvent in info.eventGroupList[i].eventAreas[j].subEventList)
					{
						subEvent.Initialize();
						if(!knownEvents.ContainsKey(subEvent.eventID))
							knownEvents.Add(subEvent.eventID, subEvent);
						else
						{
							continue;
						}

						// Generic sub-events are skipped here because generic melodies are
						// registered separately from info.genericEventInfo below.
						if (subEvent.eventID == "GEN")
							//generic events shouldn't be instantiated here
							continue;


						int loopArea;
                        uint loopPositionMS;


					    // Loop area and entry position come from the harmony named by the
					    // sub-event's musicID; any exception during this lookup falls back to area
					    // 0 at 0 ms.
					    try
					    {
					        var foundEventInfo = info.eventInfo.FirstOrDefault(ev => ev.ID == subEvent.musicID);

                            loopArea = (int)foundEventInfo.loop_area_ID;
					        loopPositionMS = foundEventInfo.entry_time;
					    }
					    catch
					    {
					        loopArea = 0;
					        loopPositionMS = 0;
					    }

						// Melody files live under the language-specific melodies folder, named by
						// event ID.
						string path = "Content/" + musicPath + LanguageManager.GetMelodiesPath() + subEvent.eventID + SoundExtention.ogg;

                        var melodyEvent = new MelodyEvent(subEvent.eventID, path, loopArea, loopPositionMS,
                                                          Sandbox.Self.subtitleFont);
						melodyEvent.tags = subEvent.tags;
						melodyEvent.switchList = subEvent.switchList;
                        melodyEvent.harmonyID = subEvent.musicID;

                        if (!melodyEvents.ContainsKey(subEvent.eventID))
                        {
                            melodyEvents.Add(subEvent.eventID, melodyEvent);
                        }
                    }
				}
			}

			foreach (MusicInfo.GenericEventInfo genericEvent in info.genericEventInfo)
			{
				string path = "Content/" + musicPath + LanguageManager.GetMelodiesPath() + genericEvent.ID + SoundExtention.ogg;


                int loopArea;
                uint loopPositionMS;

                try
                {
                    // Generic events are matched to a harmony through their eventTags value, not
                    // their own ID.
                    var foundEventInfo = info.eventInfo.FirstOrDefault(x => x.ID == genericEvent.eventTags);

                    loopArea = (int)foundEventInfo.loop_area_ID;
                    loopPositionMS = foundEventInfo.entry_time;
                }
                catch
                {
                    loopArea = 0;
                    loopPositionMS = 0;
                }

                var melodyEvent = new MelodyEvent(genericEvent.ID, path, loopArea, loopPositionMS, Sandbox.Self.subtitleFont);

				if (!melodyEvents.Keys.Contains(genericEvent.ID))
				{
					melodyEvents.Add(genericEvent.ID, melodyEvent);
				}
			}

            // Times in the XML are ints and are converted to the uint milliseconds that FMOD loop
            // points use.
            foreach (MusicInfo.LoopAreaInfo loopAreaStr in info.loopAreaInfo)
			{
				var timeList = new List<uint>();
				foreach (int i in loopAreaStr.times)
				{
					timeList.Add((uint) i);
				}

				idleLoopAreas.Add(new IdleLoopArea(loopAreaStr.ID, timeList.ToArray()));
			}

            info.Initialize();

			PlayStageDependentStartingMelodie(musicPath);

			this.SetupMusicChannel();
		}

        /// <summary>
        /// Runs only at checkpoint 0. A few world and stage pairs get a fixed opening melody with
        /// loop area 1, position 0 and no follow-up harmony. In world 0 stage 1 it plays only while
        /// the global "Event001" switch is false, and the switch is then set so it happens once per
        /// save.
        /// </summary>
        private void PlayStageDependentStartingMelodie(string musicPath)
        {
            if (Sandbox.Self.checkPoint == 0)
            {
                if (Sandbox.Self.currentWorld == 3 && Sandbox.Self.currentStage == 1)
                {
                    var path = "Content/" + musicPath + LanguageManager.GetMelodiesPath() + "001" + SoundExtention.ogg;
                    startMelodyEvent = new MelodyEvent("001", path, 1, 0, Sandbox.Self.subtitleFont);
                    startMelodyEvent.harmonyID = "";
                }

                if (Sandbox.Self.currentWorld == 3 && Sandbox.Self.currentStage == 2)
                {
                    var path = "Content/" + musicPath + LanguageManager.GetMelodiesPath() + "001" + SoundExtention.ogg;
                    startMelodyEvent = new MelodyEvent("001", path, 1, 0, Sandbox.Self.subtitleFont);
                    startMelodyEvent.harmonyID = "";
                }

                if (Sandbox.Self.currentWorld == 0 && Sandbox.Self.currentStage == 1 && Save.StageSave.saveInfo.globalSwitches.GetSwitch("Event001").value == false)
                {
                    var path = "Content/" + musicPath + LanguageManager.GetMelodiesPath() + "001" + SoundExtention.ogg;
                    startMelodyEvent = new MelodyEvent("001", path, 1, 0, Sandbox.Self.subtitleFont);
                    startMelodyEvent.harmonyID = "";
                    Save.StageSave.saveInfo.globalSwitches.SetSwitch("Event001", true);
                }

                if (Sandbox.Self.currentWorld == 8 && Sandbox.Self.currentStage == 1)
                {
                    var path = "Content/" + musicPath + LanguageManager.GetMelodiesPath() + "voz_deus" + SoundExtention.ogg;
                    startMelodyEvent = new MelodyEvent("voz_deus", path, 1, 0, Sandbox.Self.subtitleFont);
                    startMelodyEvent.harmonyID = "";
                }

                if (Sandbox.Self.currentWorld == 9 && Sandbox.Self.currentStage == 3)
                {
                    var path = "Content/" + musicPath + LanguageManager.GetMelodiesPath() + "001" + SoundExtention.ogg;
                    startMelodyEvent = new MelodyEvent("001", path, 1, 0, Sandbox.Self.subtitleFont);
                    startMelodyEvent.harmonyID = "";
                }

                if (Sandbox.Self.currentWorld == 10 && Sandbox.Self.currentStage == 1 && Sandbox.Self.checkPoint == 0)
                {
                    var path = "Content/" + musicPath + LanguageManager.GetMelodiesPath() + "001" + SoundExtention.ogg;
                    startMelodyEvent = new MelodyEvent("001", path, 1, 0, Sandbox.Self.subtitleFont);
                    startMelodyEvent.harmonyID = "";
                }
            }
        }

        /// <summary>
        /// The second PlaySound argument is true, and StartMusic later calls setPaused(false), so
        /// the base track waits here until StartMusic runs.
        /// </summary>
        public void SetupMusicChannel()
		{
			this.musicBaseChannel = SoundManager.PlaySound("base", true, ChannelGroupManager.SceneMusic);
			this.musicBaseChannel.setPriority(0);
			this.callback = SyncPointCallback;
			this.musicBaseChannel.setCallback(callback);
		}


		/// <summary>
		/// Must run after the scene's objects exist, because it collects the EventBlocks that
		/// TryPlayNextEvent later asks for melodies.
		/// </summary>
		public void StartMusic()
		{
            GetEventBlockList();
            if (this.musicBaseChannel.hasHandle())
            {
                // World 8 stage 3 leaves the base channel paused.
                if(!(Sandbox.Self.currentWorld == 8 && Sandbox.Self.currentStage == 3))
                {
                    FMOD.RESULT FINAL = this.musicBaseChannel.setPaused(false);
                }

                if (Sandbox.Self.currentWorld == 0 && Sandbox.Self.currentStage == 1)
                {
                    // In world 0 stage 1, once the first cutscene has happened and the second has
                    // not, playback jumps to 98650 ms and loops area index 1; otherwise it loops
                    // area index 0.
                    if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneVilaNpcsHappenned").value &&
                        !Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneLagrimasDaMorenaHappened").value)
                    {
                        musicBaseChannel.setPosition(98650, FMOD.TIMEUNIT.MS);
                        SetLoopPoint(1);
                    }
                    else
                    {
                        SetLoopPoint(0);
                    }
                }
                //tenta tocar melodia específica da fase, caso tenha
                if(startMelodyEvent != null)
                    startMelodyEvent.TryPlay();
            }
		}

        /// <summary>
        /// Reorders blocks so that every high-priority block comes before the rest, keeping scene
        /// order within each group; TryPlayNextEvent relies on this order.
        /// </summary>
        private void GetEventBlockList()
        {
            _eventBlocks = Sandbox.Self.GetObjects<EventBlock>();

            var sortedList = new List<EventBlock>();

            sortedList.AddRange(_eventBlocks.Where(eb => eb.HighPriority));
            sortedList.AddRange(_eventBlocks.Where(eb => !eb.HighPriority));

            _eventBlocks = sortedList;
        }

        /// <summary>
        /// Frame logic for the MusicManager
        /// </summary>
        public void Update()
        {
            bool isPlaying = false;

            FMOD.Sound currentSound;
            Self.musicBaseChannel.getCurrentSound(out currentSound);

            foreach (var melody in melodyEvents.Values)
            {
                melody.Update();
            }
        }

        /// <summary>
        /// Immediately sets the loop point to a predefined Loop area by ID.
        /// </summary>
        /// <param name="index">Index of the loop area to set. Is one less than the ID.</param>
		public void SetLoopPoint(int index)
		{
            if (index < 0)
            {
                uint length = 0;
                this.musicBase.getLength(out length, FMOD.TIMEUNIT.MS);

                FMOD.RESULT result = this.musicBaseChannel.setLoopPoints(0, FMOD.TIMEUNIT.MS, length - 1,
                                                                 FMOD.TIMEUNIT.MS);

            }
            else
            {

                this.musicBaseChannel.setLoopPoints(this.idleLoopAreas[index].start, FMOD.TIMEUNIT.MS,
                                                    this.idleLoopAreas[index].end, FMOD.TIMEUNIT.MS);
            }
			this.setLoopFlags(index + 1);
		}


		/// <summary>
		/// Each OnLoop switch from 0 up to the loop-area count minus one is set true only when its
		/// number equals the argument. Since SetLoopPoint passes index + 1, a whole-track loop (-1)
		/// raises OnLoop0 and area index 0 raises OnLoop1.
		/// </summary>
		private void setLoopFlags(int index)
		{
			for (int i = 0; i < MusicManager.Self.info.loopAreaInfo.Count(); i++)
			{
				SwitchManager.local.SetSwitch("OnLoop" + i.ToString(), index == i);
			}
		}

		public uint GetCurrentTime()
		{
			uint time = 0;
			this.musicBaseChannel.getPosition(out time, FMOD.TIMEUNIT.MS);
			return time;
		}
		/// <summary>
		/// Static because FMOD calls it from native code; it reaches the manager through Self and
		/// always returns OK. Only callbacks for a channel (control type 0) and only sync-point
		/// events are handled.
		/// </summary>
		public static FMOD.RESULT SyncPointCallback(IntPtr channelraw,
																		FMOD.CHANNELCONTROL_TYPE controltype,
																		FMOD.CHANNELCONTROL_CALLBACK_TYPE type, IntPtr commanddata1,
																		IntPtr commanddata2)
		{
			if (controltype != 0)
				return FMOD.RESULT.OK;

			MusicManager instance = MusicManager.Self;

			if (type == FMOD.CHANNELCONTROL_CALLBACK_TYPE.SYNCPOINT)
			{

				uint curTime = 0;
				instance.musicBaseChannel.getPosition(out curTime, FMOD.TIMEUNIT.MS);

                IntPtr pSyncPoint = new IntPtr();
				// commanddata1 holds the index of the sync point that fired, which is used to read
				// back its name and time.
				instance.musicBase.getSyncPoint((int) commanddata1, out pSyncPoint);
				uint time = 0;
				string name;
				instance.musicBase.getSyncPointInfo(pSyncPoint, out name, 16, out time, FMOD.TIMEUNIT.MS);

				//This happens only when restarting!
				if (Math.Abs((int) (curTime - time)) > 70)
					return FMOD.RESULT.OK;

				// Names are read with a 16-character limit, so the check matches a prefix that
				// fits.
				if(name.Contains("VerifyNextMelod"))
				{
                    var eventIsPlaying = instance.eventIsPlaying;

                    // A new melody is requested when nothing is playing, when the stage-end switch
                    // is on, or when the current melody has under 600 ms left; otherwise the
                    // request is dropped for this verify point.
                    if (!eventIsPlaying || instance.StageEnded.value)
                        instance.TryPlayNextEvent();

                    else if (eventIsPlaying)
                    {
                        if (instance.IsCurrentEventEnding(600))
                        {
                            instance.TryPlayNextEvent();
                        }
                        else
                        {
                            Trace.WriteLine("Não tocou audio porque já tinha um tocando");
                            Console.WriteLine("Não tocou audio porque já tinha um tocando");
                        }
                    }

					// With no harmony queued, it looks 400 ms ahead, wrapping to loop start plus
					// offset if that passes the loop end. It then finds the harmony whose entry
					// time range contains that moment, assuming eventInfo is sorted by entry_time.
					// E.g. entries 0, 8000, 16000 and position 7900 give 8300, which selects the
					// harmony at 8000.
					if (String.IsNullOrEmpty(instance.nextHarmonyID))
					{
                        uint nextToCheckTime = 0;
						Sandbox.Self.musicManager.musicBaseChannel.getPosition(out nextToCheckTime, FMOD.TIMEUNIT.MS);
						nextToCheckTime += 400;

                        uint trackLength = 0;
                        instance.musicBase.getLength(out trackLength, FMOD.TIMEUNIT.MS);

                        uint startLoopTime = 0;
                        uint endLoopTime = trackLength;

                        instance.musicBaseChannel.getLoopPoints(out startLoopTime, FMOD.TIMEUNIT.MS, out endLoopTime, FMOD.TIMEUNIT.MS);

                        if (nextToCheckTime > endLoopTime)
						{
							nextToCheckTime = startLoopTime + instance.verificationOffset;
						}

						for (int i = 1; i < Sandbox.Self.musicManager.eventInfo.Count(); i++)
						{
							if (nextToCheckTime >= Sandbox.Self.musicManager.eventInfo[i-1].entry_time && nextToCheckTime < Sandbox.Self.musicManager.eventInfo[i].entry_time)
							{
								var lastEventInfo = Sandbox.Self.musicManager.eventInfo[i-1];

								TransitionManager.verifyTransition(instance.currentHarmony.ID, lastEventInfo.ID);
								instance.currentHarmony = lastEventInfo;
								break;
							}
						}
					}
					else
					{
						// A queued harmony from playMenodySetNextHarmony is checked as a
						// transition from the current harmony instead of being looked up by time.
						TransitionManager.verifyTransition(instance.currentHarmony.ID, instance.nextHarmonyID);
					}
				}

                else if (!string.IsNullOrEmpty(instance.nextHarmonyID))
                {
                    var nextEvent =
                        Self.info.eventInfo.First(x => x.ID == instance.nextHarmonyID);


                    uint entryTime = nextEvent.entry_time;

                    uint loopAreaID = nextEvent.loop_area_ID;

                    instance.SetLoopPoint((int) loopAreaID - 1);

                    instance.musicBaseChannel.setPosition(entryTime, FMOD.TIMEUNIT.MS);
                    
                    instance.currentHarmony = nextEvent;

                    instance.nextHarmonyID = "";



                    // Reaching "END" turns off looping on both the sound and the channel, so the
                    // base track can play out.
                    if (instance.currentHarmony.ID == "END")
                    {
                        instance.musicBase.setMode(FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                        instance.musicBaseChannel.setMode(FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                    }
                }
			}
			return FMOD.RESULT.OK;
		}

		

        /// <summary>
        /// Returns true when no event is current, or when less than gracePeriod ms of its sound
        /// remains; e.g. length 12000 and position 11500 leave 500, which is under 600.
        /// </summary>
        public bool IsCurrentEventEnding(int gracePeriod)
        {
            if (currentEvent == null)
                return true;

            FMOD.Sound sound;
            currentEvent.melodyChannel.getCurrentSound(out sound);

            uint length, position;
            sound.getLength(out length, FMOD.TIMEUNIT.MS);
            currentEvent.melodyChannel.getPosition(out position, FMOD.TIMEUNIT.MS);

            return (int)(length - position) < gracePeriod;
        }

        /// <summary>
        /// Ignored when the hero has died or no melody is given; otherwise it starts the melody and
        /// queues harmonyID for the next verify and entry sync points.
        /// </summary>
        internal void playMenodySetNextHarmony(MelodyEvent melodyEvent, string harmonyID)
        {
            if (!MelneTia.Scenes.Sandbox.Self.HeroDied && melodyEvent != null)
            {
                melodyEvent.TryPlay();

                nextHarmonyID = harmonyID;

                uint currentTime = 0;
                musicBaseChannel.getPosition(out currentTime, FMOD.TIMEUNIT.MS);
                Trace.WriteLine("Next Melody is " + melodyEvent.name + " in harmony " + harmonyID + " in " + currentTime);
                Console.WriteLine("Next Melody is " + melodyEvent.name + " in harmony " + harmonyID + " in " + currentTime);
            }
        }

        /// <summary>
        /// Offers the music trigger to event blocks in priority order and stops at the first block
        /// that reports it handled the trigger.
        /// </summary>
        public void TryPlayNextEvent()
        {
            foreach (EventBlock eb in _eventBlocks)
            {
                if (eb.OnMusicTrigger())
                    return;
            }
        }

		/// <summary>
		/// Chooses a random generic melody whose eventTags equals the music ID, skipping any entry
		/// whose melodies value ContainsAny of the last pick's tags. In world 1 stage 1 the music
		/// ID loses its final character first, e.g. "B2" becomes "B". If nothing matches, the out
		/// value stays null.
		/// </summary>
		public void TryGetGeneric(out MelodyEvent melodyEvent, string musicID = "")
		{
			melodyEvent = null;
			var tags = Self.lastTags.Split(',');
			var mID = musicID;
			if (MelneTia.Scenes.Sandbox.Self.currentWorld == 1 && MelneTia.Scenes.Sandbox.Self.currentStage == 1)
				mID = musicID.Remove(musicID.Length - 1);

			var nextGenericID = Self.info.genericEventInfo
				.Where(v => !v.melodies.ContainsAny(tags) && (v.eventTags == mID))
				.ToList();

			string nextID;
			MusicInfo.GenericEventInfo meInfo;

			if (nextGenericID.Count > 0)
			{
				meInfo = nextGenericID.GetRandomElement(RNG.rand);
				nextID = meInfo.ID;
			}
			else
			{
				return;
			}

			Trace.WriteLine(string.Format("Got generic event to Next Melody {0}", nextID));
			Console.WriteLine("Got generic event to Next Melody {0}", nextID);
			melodyEvent = melodyEvents[nextID];
			// The chosen entry is removed from genericEventInfo, so each generic event is handed
			// out at most once per load, and its tags become the ones the next pick avoids.
			Self.info.genericEventInfo.Remove(meInfo);
			Self.lastTags = meInfo.melodies;
		}

		/// <summary>
		/// Keyed by time, so a second name at an already used millisecond is not added; the
		/// existing point is returned and the first name registered there is the one the callback
		/// sees.
		/// </summary>
		public IntPtr AddSyncPoint(string name, uint time)
		{
			IntPtr outPoint = new IntPtr();


			if (!syncPoints.Any(x => x.Key == time))
			{
				var result = musicBase.addSyncPoint(time, FMOD.TIMEUNIT.MS, name, out outPoint);

				Trace.WriteLine("SynchPoint added: " + result);
				Console.WriteLine("SynchPoint added: " + result);

				syncPoints.Add(time, outPoint);
				return outPoint;
			}

			return syncPoints[time];
		}

		public void DrawSubtitles(SpriteBatch spritebatch)
		{
            if(this.eventIsPlaying)
            {
                this.currentEvent.DrawSubtitles(spritebatch, subBoxTextures);
            }
		}

		/// <summary>
		/// Indexes the group and area directly with no bounds handling.
		/// </summary>
		public MusicInfo.EventArea GetEvent(int groupID, int area)
		{
			return info.eventGroupList[groupID].eventAreas[area];
		}

		/// <summary>
		/// Debug overlay drawn 80 px from the corner on two 500 px bars, only while the base
		/// channel is playing. The top bar shows progress through the current harmony, with its
		/// verify point at (duration - offset) / duration, e.g. 10000 ms and 100 ms give 0.99, or
		/// 495 px. The bottom bar shows the whole track: the playhead, every verify sync point, and
		/// the active loop region in crimson.
		/// </summary>
		public void Draw(SpriteBatch spriteBatch)
		{
			if (HeroGame.DrawDebug)
			{
				if (!this.musicBaseChannel.hasHandle())
				{
					return;
				}
				bool isPlaying = false;
				Self.musicBaseChannel.isPlaying(out isPlaying);
				if (!isPlaying)
				{
					return;
				}

				Vector2 offset = new Vector2(80, 80);

				//wire
				LineBatch.DrawLine(spriteBatch, Color.OrangeRed, new Vector2(0, 0) + offset, new Vector2(500, 0) + offset);
				//depths
				LineBatch.DrawLine(spriteBatch, Color.OrangeRed, new Vector2(0, -5) + offset, new Vector2(0, 5) + offset);
				LineBatch.DrawLine(spriteBatch, Color.OrangeRed, new Vector2(500, -5) + offset, new Vector2(500, 5) + offset);

				uint curTime = 0;
				musicBaseChannel.getPosition(out curTime, FMOD.TIMEUNIT.MS);

				float start = (curTime - currentHarmony.entry_time)/(float) currentHarmony.duration;
				float verify_start = ((float) currentHarmony.duration - verificationOffset)/ (float) currentHarmony.duration;
				// Clamped so the marker stays at most 5% past the bar's end while the playhead is
				// outside the current harmony.
				start = MathHelper.Clamp(start, 0f, 1.05f);


				LineBatch.DrawLine(spriteBatch, Color.YellowGreen, new Vector2(verify_start * 500, -5) + offset, new Vector2(verify_start * 500, 5) + offset);
				LineBatch.DrawLine(spriteBatch, Color.GreenYellow, new Vector2(start * 500, -4) + offset, new Vector2(start * 500, 4) + offset);




				//blocks
				LineBatch.DrawLine(spriteBatch, Color.OrangeRed, new Vector2(0, 15) + offset, new Vector2(500, 15) + offset);
				LineBatch.DrawLine(spriteBatch, Color.OrangeRed, new Vector2(0, 10) + offset, new Vector2(0, 20) + offset);
				LineBatch.DrawLine(spriteBatch, Color.OrangeRed, new Vector2(500, 10) + offset, new Vector2(500, 20) + offset);

				
				uint length;
				musicBase.getLength(out length, FMOD.TIMEUNIT.MS);
				float normTime = curTime/(float) length;

				LineBatch.DrawLine(spriteBatch, Color.YellowGreen, new Vector2(normTime * 500, 11) + offset, new Vector2(normTime * 500, 19) + offset);

                int numPoints = 0;
				musicBase.getNumSyncPoints(out numPoints);

				for (int i = 0; i < numPoints; i++)
				{
                    IntPtr num = new IntPtr();
					musicBase.getSyncPoint(i, out num);
					uint time = 0;
					string name;
					musicBase.getSyncPointInfo(num, out name, 16, out time, FMOD.TIMEUNIT.MS);

					if (name.Contains("VerifyNextMelod"))
					{
						float norm = time/(float) length;
						LineBatch.DrawLine(spriteBatch, Color.Bisque, new Vector2(norm * 500, 10) + offset, new Vector2(norm * 500, 20) + offset);
					}
				}

                uint start1 = 0;
                uint end = 0;
				musicBaseChannel.getLoopPoints(out start1, FMOD.TIMEUNIT.MS, out end, FMOD.TIMEUNIT.MS);

				float normal_time = start1/(float) length;
				float normal_time_end = end/(float) length;

				LineBatch.DrawLine(spriteBatch, Color.Crimson, new Vector2(normal_time * 500, 20) + offset, new Vector2(normal_time_end * 500, 20) + offset);
			}
		}

		/// <summary>
		/// Removes the mixer set that the constructor added.
		/// </summary>
		public void Terminate()
		{
			HeroGame.Self.VolumeMixer.RemoveMixerSet(info.mixer);
		}
	}
}
