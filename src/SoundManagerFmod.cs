using System;
using System.Collections.Generic;
using System.Diagnostics;
using FMOD;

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
        public static FMOD.System soundSystem = null;
        private static readonly object balanceLock = new object();

        private static FMOD.SPEAKERMODE speakerMode;
        private static FMOD.RESULT result;

        public static Dictionary<string, FMOD.Sound> soundList = new Dictionary<string, FMOD.Sound>();

        public static FMOD.RESULT OpenCB(FMOD.StringWrapper name, ref uint filesize, ref IntPtr handle, IntPtr userdata)
        {

            System.Diagnostics.Trace.WriteLine("Open");
            Console.WriteLine("Open");

            return FMOD.RESULT.OK;
        }


        static public bool ChannellStopped(this FMOD.Channel c)
        {
            bool playing = false;
            c.isPlaying(out playing);
            return !playing;
        }

        static public void Initialize()
        {
            result = FMOD.Factory.System_Create(out soundSystem);
            ERRCHECK(result);
            result = soundSystem.init(512, FMOD.INITFLAGS.NORMAL, IntPtr.Zero);
            ERRCHECK(result);
        }

        static public void Update()
        {
            soundSystem.update();
        }



        static public FMOD.Sound CreateSound(string name, string path, FMOD.MODE modes = FMOD.MODE.LOOP_OFF | FMOD.MODE._2D)
        {
            if (soundList.ContainsKey(name)) return soundList[name];

            FMOD.Sound sound;
            FMOD.RESULT result = soundSystem.createSound(path, modes, out sound);
            Trace.WriteLine("LOADING: " + path + " Result: " + result.ToString());
            Console.WriteLine("LOADING: " + path + " Result: " + result.ToString());
            soundList.Add(name, sound);

            return sound;
        }

        static public FMOD.Sound CreateSceneFX(string name)
        {
            Trace.WriteLine("CREATE SOUND FX: {0}", name);
                Console.WriteLine("CREATE SOUND FX: {0}", name);
                return CreateSound(name, "Content/Sound/NewFX/" + name + ".ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        static public FMOD.Channel PlaySound(string name, bool paused = false, FMOD.ChannelGroup parentGroup = default(FMOD.ChannelGroup))
        {
            if (!soundList.ContainsKey(name)) return default(Channel);

            FMOD.Channel channel;
            FMOD.RESULT result = soundSystem.playSound(soundList[name], parentGroup, paused, out channel);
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

        static public FMOD.Channel PlaySceneSoundFX(string name, bool paused = false)
        {
            return PlaySound(name, paused, ChannelGroupManager.SceneFX);
        }

        private static void ERRCHECK(FMOD.RESULT result)
        {

            if (result != FMOD.RESULT.OK)
            {
                Trace.WriteLine("FMOD error! " + result.ToString() + " - " + FMOD.Error.String(result));
                Console.WriteLine("FMOD error! " + result.ToString() + " - " + FMOD.Error.String(result));

            }
            else
            {
                Trace.WriteLine("RESULT.OK");
                Console.WriteLine("RESULT.OK");
            }
        }

        public static void CheckResult(FMOD.RESULT result)
        {
            if (result == FMOD.RESULT.OK)
            {
                bool teste = true;
            }
            
        }

    }
}
