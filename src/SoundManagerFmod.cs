using System;
using System.Collections.Generic;
using System.Diagnostics;
using FMODWrapper;

namespace MelneTia
{
    class ChannelGroupManager
    {
        public static float stageVoiceModifier = 1.0f;

        public static ChannelGroup Master;
        public static ChannelGroup SceneSound;
        public static ChannelGroup GlobalSound;
        public static ChannelGroup SceneFX;
        public static ChannelGroup SceneMusic;
        public static ChannelGroup MusicVoices;

        static DSPConnection dspMusicVoicesToSceneSound;
        static DSPConnection dspSceneFxToSceneSound;
        static DSPConnection dspSceneMusicToSceneSound;
        static DSPConnection dspSceneSoundToMaster;
        static DSPConnection dspGlobalSoundToMaster;

        public static float VoiceVolume
        {
            get
            {
                float p = 0.0f;
                MusicVoices.getVolume(out p);
                return p;
            }
            set
            {
                MusicVoices.setVolume(value);
            }
        }

        public static float MasterVolume
        {
            get
            {
                float p = 0.0f;
                Master.getVolume(out p);
                return p;
            }
            set
            {
                Master.setVolume(value);
            }
        }

        public static float MusicVolume
        {
            get
            {
                float p = 0.0f;
                SceneMusic.getVolume(out p);
                return p;
            }
            set
            {
                SceneMusic.setVolume(value);
            }
        }


        public static float FX_Volume
        {
            get
            {
                float p = 0.0f;
                SceneFX.getVolume(out p);
                return p;
            }
            set
            {
                SceneFX.setVolume(value);
                GlobalSound.setVolume(value);
            }
        }


        public static bool SceneSoundPaused
        {
            get
            {
                bool p = false;
                SceneSound.getPaused(out p);
                return p;
            }
            set
            {
                SceneSound.setPaused(value);
            }
        }

      
        static public void Init()
        {
            Master = new ChannelGroup();
            SceneSound = new ChannelGroup();
            GlobalSound = new ChannelGroup();
            SceneFX = new ChannelGroup();
            SceneMusic = new ChannelGroup();
            MusicVoices = new ChannelGroup();

            SoundManager.soundSystem.createChannelGroup("master", out Master);
            SoundManager.soundSystem.createChannelGroup("sceneSound", out SceneSound);
            SoundManager.soundSystem.createChannelGroup("globalSound", out GlobalSound);
            SoundManager.soundSystem.createChannelGroup("sceneFX", out SceneFX);
            SoundManager.soundSystem.createChannelGroup("sceneMusic", out SceneMusic);
            SoundManager.soundSystem.createChannelGroup("musicVoices", out MusicVoices);

            SceneSound.addGroup(MusicVoices,false,out dspMusicVoicesToSceneSound);
            SceneSound.addGroup(SceneFX, false, out dspSceneFxToSceneSound);
            SceneSound.addGroup(SceneMusic, false, out dspSceneMusicToSceneSound);

            Master.addGroup(SceneSound, false, out dspSceneSoundToMaster);
            Master.addGroup(GlobalSound, false, out dspGlobalSoundToMaster);

            MasterVolume = Save.CurrentOptions.masterVolume;
            MusicVolume = Save.CurrentOptions.musicVolume;
            VoiceVolume = Save.CurrentOptions.voiceVolume;
           FX_Volume = Save.CurrentOptions.fxVolume;
        }
    }

    
    public static class SoundManager
    {
        private static int numDrivers = 0;
        public static FMODWrapper.System soundSystem = null;
        private static readonly object balanceLock = new object();

        private static FMODWrapper.SPEAKERMODE speakerMode;
        private static FMODWrapper.RESULT result;

        public static Dictionary<string, FMODWrapper.Sound> soundList = new Dictionary<string, FMODWrapper.Sound>();

        public static FMODWrapper.RESULT OpenCB(FMODWrapper.StringWrapper name, ref uint filesize, ref IntPtr handle, IntPtr userdata)
        {

            System.Diagnostics.Trace.WriteLine("Open");
            Console.WriteLine("Open");

            return FMODWrapper.RESULT.OK;
        }


        static public bool ChannellStopped(this FMODWrapper.Channel c)
        {
            bool playing = false;
            c.isPlaying(out playing);
            return !playing;
        }

        static public void Initialize()
        {
            result = FMODWrapper.Factory.System_Create(out soundSystem);
            ERRCHECK(result);
            result = soundSystem.init(512, FMODWrapper.INITFLAGS.NORMAL, IntPtr.Zero);
            ERRCHECK(result);
        }

        static public void Update()
        {
            soundSystem.update();
        }



        static public FMODWrapper.Sound CreateSound(string name, string path, FMODWrapper.MODE modes = FMODWrapper.MODE.LOOP_OFF | FMODWrapper.MODE._2D)
        {
            if (soundList.ContainsKey(name)) return soundList[name];

            FMODWrapper.Sound sound;
            FMODWrapper.RESULT result = soundSystem.createSound(path, modes, out sound);
            Trace.WriteLine("LOADING: " + path + " Result: " + result.ToString());
            Console.WriteLine("LOADING: " + path + " Result: " + result.ToString());
            soundList.Add(name, sound);

            return sound;
        }

        static public FMODWrapper.Sound CreateSceneFX(string name)
        {
            Trace.WriteLine("CREATE SOUND FX: {0}", name);
                Console.WriteLine("CREATE SOUND FX: {0}", name);
                return CreateSound(name, "Content/Sound/NewFX/" + name + ".ogg", FMODWrapper.MODE.LOOP_OFF | FMODWrapper.MODE._2D);
        }

        static public FMODWrapper.Channel PlaySound(string name, bool paused = false, FMODWrapper.ChannelGroup parentGroup = default(FMODWrapper.ChannelGroup))
        {
            if (!soundList.ContainsKey(name)) return default(Channel);

            FMODWrapper.Channel channel;
            FMODWrapper.RESULT result = soundSystem.playSound(soundList[name], parentGroup, paused, out channel);
            return channel;
        }

        static public void ReleaseSounds()
        {
            foreach (var item in soundList)
            {
                item.Value.release();
            }
            soundList.Clear();
        }

        static public FMODWrapper.Channel PlaySceneSoundFX(string name, bool paused = false)
        {
            return PlaySound(name, paused, ChannelGroupManager.SceneFX);
        }

        private static void ERRCHECK(FMODWrapper.RESULT result)
        {

            if (result != FMODWrapper.RESULT.OK)
            {
                Trace.WriteLine("FMOD error! " + result.ToString() + " - " + FMODWrapper.Error.String(result));
                Console.WriteLine("FMOD error! " + result.ToString() + " - " + FMODWrapper.Error.String(result));

            }
            else
            {
                Trace.WriteLine("RESULT.OK");
                Console.WriteLine("RESULT.OK");
            }
        }

        public static void CheckResult(FMODWrapper.RESULT result)
        {
            if (result == FMODWrapper.RESULT.OK)
            {
                bool teste = true;
            }
            
        }

    }
}
