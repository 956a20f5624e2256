/*
 * Persists and restores three kinds of data as XML under the user's application-data folder: key
 * bindings, display and audio options, and per-slot game progress. Each Load method first calls
 * CopyFileToNewSaveLocation so a file from the older documents-folder location is copied once
 * under an "n"-prefixed name, then reads that file. On any failure it replaces the in-memory state
 * with defaults and writes those back. Controls and options go through XmlSerializer via SaveData,
 * while the Save object goes through DataContractSerializer with MyCustomResolver so the
 * Consumable subclasses in item slots round-trip. Results live in static fields (CurrentOptions,
 * CurrentSave) that other code reads, and ApplyOptions pushes CurrentOptions into the mixer and
 * renderer.
 */
using MelneTia.Core;
using static MelneTia.src.FMOD.VolumeMixer;
using MelneTia.Objects.Consumables;
using MelneTia.src.FMOD;
using FMOD;
using IndependentResolutionRendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace MelneTia
{
	// This object is serialized. 
	//Add a KnownType attribute for each serializable inherited class
	[DataContractAttribute]
    [KnownType(typeof(SmallHealthPot))]
    [KnownType(typeof(MediumHealthPot))]
    [KnownType(typeof(BigHealthPot))]
    [KnownType(typeof(ArmorPot))]
    [KnownType(typeof(DamagePot))]
    [KnownType(typeof(EnergyPot))]
    [Serializable()]
    public class Save
    {
        /// <summary>
        /// Holds all progress data; LoadGame dereferences it right after deserializing, and
        /// CreateEmptySave fills it with a new SaveInfo.
        /// </summary>
        [DataMemberAttribute]
        public SaveInfo saveInfo;
        /// <summary>
        /// Slot number that SaveGame turns into the file name, e.g. slot 2 is written to
        /// nsave2.dat.
        /// </summary>
        [DataMemberAttribute]
        public int saveSlot;

        /// <summary>
        /// Legacy folder under the user's documents folder, read only by CopyFileToNewSaveLocation;
        /// both paths are set once in the static constructor.
        /// </summary>
        private static readonly string oldSavePath;
        /// <summary>
        /// Folder under the roaming application-data directory where every file here is read and
        /// written.
        /// </summary>
        private static readonly string newSavePath;

        public Save(int slot)
        {
            saveSlot = slot;
        }

        /// <summary>
        /// Used by CreateEmptySave; outside code must go through the slot constructor.
        /// </summary>
        private Save()
        {
        }

        /// <summary>
        /// One key binding flattened into a plain pair so the bindings can go through
        /// XmlSerializer, which cannot serialize a dictionary directly; the empty constructor is
        /// required by XmlSerializer when reading.
        /// </summary>
        public class DataItem
        {
            public KeyAction.Command Key;
            public KeyGamePadCommand Value;

            public DataItem()
            {

            }

            public DataItem(KeyAction.Command key, KeyGamePadCommand value)
            {
                this.Key = key;
                this.Value = value;
            }
        }

        /// <summary>
        /// Snapshots Controller.actions into a list of DataItem pairs and overwrites ncontrols.cfg
        /// with it.
        /// </summary>
        public static void SaveControls()
        {
            List<DataItem> actions = new List<DataItem>(Controller.actions.Count);
            foreach (var kpv in Controller.actions)
            {
                actions.Add(new DataItem(kpv.Key, kpv.Value));
            }

            Save.SaveData<List<DataItem>>("ncontrols.cfg", actions);

        }

        /// <summary>
        /// Restores the built-in bindings and persists them at once so the file matches memory.
        /// </summary>
        public static void ResetControls()
        {
            Controller.InitializeDefaultKeys();
            SaveControls();
        }

        /// <summary>
        /// Reads ncontrols.cfg and replaces Controller.actions with its pairs; if the file is
        /// missing, cannot be parsed or its entries cannot be added, the catch falls back to the
        /// default bindings and rewrites the file.
        /// </summary>
        public static void LoadControls()
        {
            // Copies a legacy controls.cfg to ncontrols.cfg only when ncontrols.cfg does not exist
            // yet.
            CopyFileToNewSaveLocation("controls.cfg");
            // Declared outside the try so the catch can close the reader if deserializing throws
            // after the file was opened.
            StreamReader file = null;
            try
            {
                string folderPath = newSavePath;
                string path = System.IO.Path.Combine(folderPath, "ncontrols.cfg");
                XmlSerializer deserializer = new XmlSerializer(typeof(List<DataItem>));
                StreamReader loadFile = new StreamReader(path);
                file = loadFile;
                List<DataItem> objectLoaded = (List<DataItem>)deserializer.Deserialize(loadFile);
                loadFile.Close();
                // Existing bindings are dropped only once the file has been parsed; entries are
                // then added in file order.
                Controller.actions.Clear();
                foreach (DataItem data in objectLoaded)
                {
                    Controller.actions.Add(data.Key, data.Value);
                }
            }
            catch
            {
                if (file != null)
                    file.Close();
                Controller.InitializeDefaultKeys();
                SaveControls();
            }

        }

        /// <summary>
        /// Options in effect; set by LoadOptions or CreateDefaultOptions and read by SaveOptions
        /// and ApplyOptions, so one of the first two must run before the others.
        /// </summary>
        public static OptionsInfo CurrentOptions;
        
        /// <summary>
        /// Builds full-volume, windowed, English defaults with subtitles and vibration on, and
        /// writes them to noptions.cfg.
        /// </summary>
        public static void CreateDefaultOptions()
        {
            CurrentOptions = new OptionsInfo();
            CurrentOptions.masterVolume = 1;
            CurrentOptions.musicVolume = 1;
            CurrentOptions.fxVolume = 1;
            CurrentOptions.voiceVolume = 1;
            CurrentOptions.Language = "English";
            CurrentOptions.usesScanlines = false;
            CurrentOptions.usesSubtitles = true;
            CurrentOptions.isFullscreen = false;
            CurrentOptions.skin = SkinManager.GetDefaultSkin();
            CurrentOptions.languageSet = false;
            CurrentOptions.usesVibration = true;
            // Picks 1280x720 if the adapter lists it, otherwise the second-to-last listed mode;
            // with fewer than two modes the index Count - 2 is negative (one mode gives -1), the
            // list indexer throws and the catch uses 853x360, the same size ApplyOptions sets as
            // the virtual resolution.
            var supportedModes = GraphicsAdapter.DefaultAdapter.SupportedDisplayModes.ToList();
            if (supportedModes.FindIndex(x => x.Width == 1280 && x.Height == 720) >= 0)
            {
                CurrentOptions.ScreenWidth = 1280;
                CurrentOptions.ScreenHeight = 720;
            }
            else
                try
                {
                    CurrentOptions.ScreenWidth = supportedModes[supportedModes.Count - 2].Width;
                    CurrentOptions.ScreenHeight = supportedModes[supportedModes.Count - 2].Height;
                }
                catch
                {
                    CurrentOptions.ScreenWidth = 853;
                    CurrentOptions.ScreenHeight = 360;
                }
            SaveOptions();
        }

        /// <summary>
        /// Returns only "Portugues" or "English", preferring the value from
        /// SteamManager.GetUserLanguage when it is one of those two.
        /// </summary>
        private static string GetInitialLanguage()
        {
            string lang = SteamManager.GetUserLanguage();
            if (lang == "Portugues" || lang == "English")
                return lang;

            string regionName = System.Globalization.RegionInfo.CurrentRegion.DisplayName;
            if (regionName == "Brazil" || regionName == "Portugal")
                return "Portugues";

            return "English";
        }

        /// <summary>
        /// Serializes saveData as type T into newSavePath/fileName, creating the folder if needed;
        /// FileMode.Create truncates an existing file, so earlier contents are replaced rather than
        /// appended to.
        /// </summary>
        private static void SaveData<T>(string fileName, object saveData)
        {
            string folderPath = newSavePath;
            string path = Path.Combine(folderPath, fileName);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // Create a new file stream and serialize into it
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                StreamWriter sw = new StreamWriter(stream);
                serializer.Serialize(sw, saveData);
                stream.Flush();
            }
        }

        public static void SaveOptions()
        {
            SaveData<OptionsInfo>("noptions.cfg", CurrentOptions);
        }

        /// <summary>
        /// Reads noptions.cfg into CurrentOptions and applies its skin; any exception leads to
        /// fresh defaults being created and saved.
        /// </summary>
        public static void LoadOptions()
        {
            // Migrates a legacy options.cfg to noptions.cfg when only the legacy file exists.
            CopyFileToNewSaveLocation("options.cfg");
            StreamReader file = null;
            try
            {
                string folderPath = newSavePath;
                string path = Path.Combine(folderPath, "noptions.cfg");
                XmlSerializer deserializer = new XmlSerializer(typeof(OptionsInfo));
                StreamReader loadFile = new StreamReader(path);
                file = loadFile;
                OptionsInfo objectLoaded = (OptionsInfo)deserializer.Deserialize(loadFile.BaseStream);
                loadFile.Close();
                // A stored file with no language gets "Portugues", whereas CreateDefaultOptions
                // uses "English".
                if (string.IsNullOrEmpty(objectLoaded.Language))
                    objectLoaded.Language = "Portugues";
                CurrentOptions = objectLoaded;
                SkinManager.SetCurrentSkin(objectLoaded.skin);
            }
            catch
            {
                if (file != null)
                    file.Close();
                // Overwrites noptions.cfg with defaults through SaveOptions before the existence
                // check below runs.
                CreateDefaultOptions();
                Trace.WriteLine("Gerando novos options");
                string path = Path.Combine(newSavePath, "noptions.cfg");
                if (System.IO.File.Exists(path))
                {
                    Trace.WriteLine("ERRO AO LER O SAVE, GERANDO BACKUP");
                    // Fixed name, so each failure replaces the previous backup, as File.Copy is
                    // called with overwrite true.
                    string backup = Path.Combine(newSavePath, "BACKUP" + "soptions.cfg");
                    File.Copy(path, backup, true);
                }
            }
        }

        /// <summary>
        /// Pushes CurrentOptions into the audio mixer, window resolution and final render target;
        /// needs HeroGame.Self and its GraphicsDevice to exist.
        /// </summary>
        public static void ApplyOptions()
        {
            MixerSet soundVolume = new MixerSet()
            {
                Enabled = true,
                EffectsVolume = CurrentOptions.fxVolume,
                MusicVolume = CurrentOptions.musicVolume,
                MasterVolume = CurrentOptions.masterVolume,
                VoiceVolume = CurrentOptions.voiceVolume
            };
            HeroGame.Self.VolumeMixer.SetBaseMixer(soundVolume);
            Resolution.SetResolution(CurrentOptions.ScreenWidth, CurrentOptions.ScreenHeight, CurrentOptions.isFullscreen);
            // The virtual resolution stays 853x360 whatever screen size was chosen.
            Resolution.SetVirtualResolution(853, 360);

            RenderTarget2D renderTarget = HeroGame.Self.FinalRenderTarget;
            // The previous target is disposed before being replaced so its graphics memory is
            // released; the new one matches the real screen size.
            if (renderTarget != null) renderTarget.Dispose();
            HeroGame.Self.FinalRenderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, CurrentOptions.ScreenWidth, CurrentOptions.ScreenHeight);
        }

        /// <summary>
        /// Progress currently in play; SaveGame writes it, and LoadGame and CreateEmptySave replace
        /// it.
        /// </summary>
        public static Save CurrentSave;
        public static Save StageSave;
        public static Save checkPointSave;
        /// <summary>
        /// Writes CurrentSave to nsave{slot}.dat as indented UTF-8 XML, e.g. slot 1 goes to
        /// nsave1.dat; CurrentSave must be set beforehand.
        /// </summary>
        public static void SaveGame()
        {
            string fileName = "nsave" + CurrentSave.saveSlot.ToString() + ".dat";
            string folderPath = newSavePath;
            string path = Path.Combine(folderPath, fileName);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            // Create a new file stream and serialize into it
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                // MaxItemsInObjectGraph is raised to Int32.MaxValue so a large switch dictionary
                // cannot hit the serializer's object-count limit, and MyCustomResolver records the
                // concrete type of each item-slot consumable.
                var ser = new System.Runtime.Serialization.DataContractSerializer(typeof(Save), new DataContractSerializerSettings { MaxItemsInObjectGraph = Int32.MaxValue, DataContractResolver = new MyCustomResolver() });
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true; // enables a nice hierarchy
                settings.Encoding = Encoding.UTF8;
                XmlWriter xwriter = XmlWriter.Create(stream, settings);
                ser.WriteObject(xwriter, CurrentSave);
                // The XmlWriter buffers its output, so it is flushed before the using block closes
                // the file stream.
                xwriter.Flush();
                stream.Flush();
            }
        }

        /// <summary>
        /// Loads nsave{slot}.dat into CurrentSave and repairs null or -1 fields; any failure copies
        /// the unreadable file to a timestamped backup and replaces the slot with a fresh save.
        /// </summary>
        public static void LoadGame(int loadSlot)
        {
            // Legacy name; the file actually read is this name with an "n" prefix, e.g. slot 0
            // reads nsave0.dat.
            string fileName = "save" + loadSlot.ToString() + ".dat";
            CopyFileToNewSaveLocation(fileName);
            // Create a filestream for reading
            // Read object from file and close
            try
            {
                string text;
                using (StreamReader reader = new StreamReader(Path.Combine(newSavePath + "", "n" + fileName)))
                {
                    text = reader.ReadToEnd();
                }

                // The text is re-encoded to UTF-8 bytes so the dictionary reader, created with
                // default quotas, parses a UTF-8 stream.
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                {

                    XmlDictionaryReader xr = XmlDictionaryReader.CreateTextReader(ms, Encoding.UTF8, new XmlDictionaryReaderQuotas(), null);
                    var ser = new System.Runtime.Serialization.DataContractSerializer(typeof(Save), new DataContractSerializerSettings { MaxItemsInObjectGraph = Int32.MaxValue, DataContractResolver = new MyCustomResolver() });
                    Save loadGame = (Save)ser.ReadObject(xr);
                    CurrentSave = (Save)loadGame;
                }
                // A missing switch manager, or one whose dictionary is null, is replaced with an
                // empty one so the lookups below and later switch access can rely on switchList.
                if (CurrentSave.saveInfo.globalSwitches == null)
                    CurrentSave.saveInfo.globalSwitches = new SwitchManager();
                else if (CurrentSave.saveInfo.globalSwitches.switchList == null)
                    CurrentSave.saveInfo.globalSwitches = new SwitchManager();

                // DataContractSerializer does not run constructors, so Init is called on each
                // filled item slot after loading.
                if (CurrentSave.saveInfo.itemSlot1 != null)
                    CurrentSave.saveInfo.itemSlot1.Init();
                if (CurrentSave.saveInfo.itemSlot2 != null)
                    CurrentSave.saveInfo.itemSlot2.Init();

                // A stored -1 in either world counter is normalised to 0.
                if (CurrentSave.saveInfo.worldsUnlocked == -1)
                    CurrentSave.saveInfo.worldsUnlocked = 0;
                if (CurrentSave.saveInfo.worldsUnlockedOnMap == -1)
                    CurrentSave.saveInfo.worldsUnlockedOnMap = 0;

                // Renames the switch key F10A2_energyPiece to F10A2_EnergyPiece, carrying its
                // value over; SetSwitch updates the new key if it already exists, otherwise adds a
                // new Switch named with the new key.
                if (CurrentSave.saveInfo.globalSwitches.switchList.ContainsKey("F10A2_energyPiece"))
                {
                    Switch sw = CurrentSave.saveInfo.globalSwitches.GetSwitch("F10A2_energyPiece");
                    CurrentSave.saveInfo.globalSwitches.switchList.Remove("F10A2_energyPiece");
                    CurrentSave.saveInfo.globalSwitches.SetSwitch("F10A2_EnergyPiece", sw.value);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("ERROR AO LER O SAVE: " + e.ToString());
                string path = Path.Combine(newSavePath + "", "n" + fileName);
                if (System.IO.File.Exists(path))
                {
                    Trace.WriteLine("GERANDO BACKUP");
                    // Invariant culture formats as MM/dd/yyyy HH:mm:ss; slashes and colons are
                    // replaced because they cannot appear in a Windows file name.
                    string backup = DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    backup = backup.Replace('/', '-');
                    backup = backup.Replace(':', '-');
                    // The backup sits next to the save as "BACKUPsave0 <timestamp>.dat".
                    backup = Path.Combine(newSavePath + "", "BACKUP" + "save0 " + backup + ".dat");
                    File.Copy(path, backup, true);
                }

                Trace.WriteLine("GENERATING NEW SAVE");
                // Replaces CurrentSave and immediately overwrites the slot's file.
                CreateEmptySave(loadSlot);
            }
        }

        /// <summary>
        /// Copies oldSavePath/fileName to newSavePath with an "n" prefix, e.g. "options.cfg"
        /// becomes "noptions.cfg"; errors are logged and swallowed, so callers simply find the new
        /// file missing.
        /// </summary>
        private static void CopyFileToNewSaveLocation(string fileName)
        {
            try
            {
                string newFileLocation = Path.Combine(newSavePath, "n" + fileName);
                string oldFileLocation = Path.Combine(oldSavePath, fileName);
                Trace.WriteLine("Procurando por saves antigos em " + oldFileLocation);
                bool newFileExists = System.IO.File.Exists(newFileLocation);
                // Together with the check below, the copy happens exactly when the new file is
                // absent and the old file exists, so an existing new file is never overwritten.
                bool newNorOldFileExists = newFileExists || System.IO.File.Exists(oldFileLocation);
                
                if (!newFileExists && newNorOldFileExists)
                {
                    Trace.WriteLine("Save antigo sendo movido de [" + oldFileLocation + "] para [" + newFileLocation + "]");
                    // The target folder may not exist on first run; CreateDirectory does nothing
                    // if it already does.
                    Directory.CreateDirectory(newSavePath);
                    System.IO.File.Copy(oldFileLocation,newFileLocation);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("ERRO AO COPIAR [" + fileName + "] PARA APPLICATION DATA: " + e.ToString());
            }

        }

        /// <summary>
        /// Starts a fresh save in the given slot with 3 lives, 4 full hearts and 4 energy cells,
        /// everything else at its default, and writes it at once.
        /// </summary>
        public static void CreateEmptySave(int slot)
        {
            CurrentSave = new Save();
            CurrentSave.saveSlot = slot;
            CurrentSave.saveInfo = new SaveInfo();
            CurrentSave.saveInfo.globalSwitches = new SwitchManager();
            CurrentSave.saveInfo.lives = 3;
            CurrentSave.saveInfo.fullHearts = 4;
            CurrentSave.saveInfo.fullEnergyCells = 4;
            CurrentSave.saveInfo.heroPosOnMap = 0;
            CurrentSave.saveInfo.worldsUnlocked = 0;
            CurrentSave.saveInfo.worldsUnlockedOnMap = 0;
            Trace.WriteLine("CREATED NEW SAVE");
            SaveGame();
        }

        /// <summary>
        /// Runs before any static member is used, so both paths are ready for every load and save
        /// call.
        /// </summary>
        static Save()
        {
            oldSavePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "my games", "LDHOJ");
            newSavePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SongsForAHero");
        }
    }



    /// <summary>
    /// Options record written and read by XmlSerializer, which stores public fields; an element
    /// missing from a stored file leaves its field at the type default, e.g. false for
    /// usesVibration.
    /// </summary>
    [Serializable]
    public class OptionsInfo
    {
        public int ScreenWidth;
        public int ScreenHeight;
        public string Language;
        public float masterVolume;
        public float musicVolume;
        public float fxVolume;
        public float voiceVolume;
        public bool usesScanlines;
        public bool usesSubtitles;
        public bool isFullscreen;
        public Skin skin;
        [OptionalField]
        public bool languageSet;
        [OptionalField]
        public bool usesVibration;

    }

    // This object is serialized. 
    //Add a KnownType attribute for each serializable inherited class
    [KnownType(typeof(SmallHealthPot))]
    [KnownType(typeof(MediumHealthPot))]
    [KnownType(typeof(BigHealthPot))]
    [KnownType(typeof(ArmorPot))]
    [KnownType(typeof(DamagePot))]
    [KnownType(typeof(EnergyPot))]
    [Serializable]
    public class SaveInfo
    {
        /// <summary>
        /// LoadGame replaces a null value with an empty SwitchManager, so code after loading can
        /// dereference it.
        /// </summary>
        public SwitchManager globalSwitches;

        /// <summary>
        /// LoadGame turns a stored -1 in this field or worldsUnlockedOnMap into 0.
        /// </summary>
        public int worldsUnlocked;
        public int worldsUnlockedOnMap;

        public int heartPieces;
        public int fullHearts;

        public int energyPieces;
        public int fullEnergyCells;

        public int heroTokens;

        public int lives;
        public int gold;

        /// <summary>
        /// Declared as the base type; MyCustomResolver records the concrete pot type so the right
        /// subclass comes back on load.
        /// </summary>
        public Consumable itemSlot1;
        public Consumable itemSlot2;

        public bool hasHookshot;
        public bool hasDoubleJump;
        public bool hasDash;

        public bool hasShieldUpgrade;
        public bool hasInvisPot;
        public bool hasFireball;
        public bool hasCrossbow;
        public bool hasCombo;
        public bool hasSecondCombo;
        public bool hasSmallFireball;
        public bool hasBigFireball;
        public bool hasDashUpgrade;

        public int heroPosOnMap;

        [OptionalField]
        public int totalGold;
        [OptionalField]
        public int enemiesKilled;
        [OptionalField]
        public int totalHeartPieces;
        [OptionalField]
        public int totalEnergyPieces;
        [OptionalField]
        public int totalMusicNotes;
        [OptionalField]
        public bool hasAirHookshotUpgrade;

        /// <summary>
        /// Deep copy: the switch manager is cloned switch by switch, and each filled item slot is
        /// rebuilt through Activator.CreateInstance with the original as the single constructor
        /// argument, so every Consumable subclass used here needs a constructor accepting such an
        /// instance, or this throws MissingMethodException.
        /// </summary>
        public SaveInfo Clone()
        {
            SaveInfo c = new SaveInfo();

            c.globalSwitches = globalSwitches.Clone();
            c.worldsUnlocked = worldsUnlocked;
            c.worldsUnlockedOnMap = worldsUnlockedOnMap;
            c.heartPieces = heartPieces;
            c.fullHearts = fullHearts;
            c.energyPieces = energyPieces;
            c.fullEnergyCells = fullEnergyCells;
            c.heroTokens = heroTokens;
            c.lives = lives;
            c.gold = gold;
            if (itemSlot1 != null)
                c.itemSlot1 = (Consumable)Activator.CreateInstance(itemSlot1.GetType(), itemSlot1);
            if (itemSlot2 != null)
                c.itemSlot2 = (Consumable)Activator.CreateInstance(itemSlot2.GetType(), itemSlot2);
            c.hasHookshot = hasHookshot;
            c.hasDoubleJump = hasDoubleJump;
            c.hasDash = hasDash;
            c.hasShieldUpgrade = hasShieldUpgrade;
            c.hasInvisPot = hasInvisPot;
            c.hasFireball = hasFireball;
            c.hasCrossbow = hasCrossbow;
            c.hasCombo = hasCombo;
            c.hasSecondCombo = hasSecondCombo;
            c.hasSmallFireball = hasSmallFireball;
            c.hasBigFireball = hasBigFireball;
            c.hasDashUpgrade = hasDashUpgrade;
            c.heroPosOnMap = heroPosOnMap;
            c.totalGold = totalGold;
            c.enemiesKilled = enemiesKilled;
            c.totalHeartPieces = totalHeartPieces;
            c.totalEnergyPieces = totalEnergyPieces;
            c.totalMusicNotes = totalMusicNotes;
            c.hasAirHookshotUpgrade = hasAirHookshotUpgrade;

            return c;
        }
    }

    [Serializable]
    public class SwitchData
    {
        public string Key;
        public string Name;
        public bool Value;

        public SwitchData(string key, string name, bool value)
        {
            Key = key;
            Name = name;
            Value = value;
        }
    }

    /// <summary>
    /// Lets DataContractSerializer write and read the concrete Consumable subclass held in item
    /// slots; SaveGame and LoadGame both pass it in.
    /// </summary>
    public class MyCustomResolver : DataContractResolver
    {
        public override bool TryResolveType(Type dataContractType, Type declaredType,
            DataContractResolver knownTypeResolver,
            out System.Xml.XmlDictionaryString typeName,
            out System.Xml.XmlDictionaryString typeNamespace)
        {
            // Any Consumable subclass is written under its own CLR type name and namespace; other
            // types go to the default resolution.
            if (dataContractType.IsSubclassOf(typeof(Consumable)))
            {
                XmlDictionary dicitionary = new XmlDictionary();
                typeName = dicitionary.Add(dataContractType.Name);
                typeNamespace = dicitionary.Add(dataContractType.Namespace);
                return true;
            }
            return knownTypeResolver.TryResolveType(declaredType, declaredType, null, out typeName, out typeNamespace);
        }

        public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
        {
            // Only the type name is matched, ignoring namespace; the six pot types listed are the
            // ones read back here, and any other name is handed to the default resolver.
            switch (typeName)
            {
                case "SmallHealthPot":
                    return typeof(SmallHealthPot);
                case "MediumHealthPot":
                    return typeof(MediumHealthPot);
                case "BigHealthPot":
                    return typeof(BigHealthPot);
                case "ArmorPot":
                    return typeof(ArmorPot);
                case "DamagePot":
                    return typeof(DamagePot);
                case "EnergyPot":
                    return typeof(EnergyPot);
                default:
                    return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);
            }
        }
    }
}
