// Stand-in for the FMOD low-level C# wrapper (namespace FMOD).
// There is no audio device: nothing is heard, but every sound, channel and channel group keeps its state,
// channel positions advance with the real clock (scaled by pitch, stopped while paused), loop points wrap them,
// and System.update() delivers the SYNCPOINT and END callbacks.
// Sound files: the length is read from a PCM WAV header (its "data" chunk size), whatever the file's extension.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_FILE_BAD,
        ERR_FILE_NOTFOUND,
        ERR_FORMAT,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
        ERR_UNINITIALIZED,
    }

    [Flags]
    public enum MODE : uint
    {
        LOOP_OFF = 0x00000001,
        LOOP_NORMAL = 0x00000002,
        LOOP_BIDI = 0x00000004,
        _2D = 0x00000008,
        LOWMEM = 0x08000000,
    }

    public enum TIMEUNIT : uint
    {
        MS = 0x00000001,
    }

    public enum SPEAKERMODE
    {
        DEFAULT,
    }

    [Flags]
    public enum INITFLAGS : uint
    {
        NORMAL = 0x00000000,
    }

    public enum CHANNELCONTROL_TYPE
    {
        CHANNEL,
    }

    public enum CHANNELCONTROL_CALLBACK_TYPE
    {
        END,
        SYNCPOINT,
    }

    public delegate RESULT CHANNELCONTROL_CALLBACK(IntPtr channelcontrol, CHANNELCONTROL_TYPE controltype,
        CHANNELCONTROL_CALLBACK_TYPE callbacktype, IntPtr commanddata1, IntPtr commanddata2);

    public struct StringWrapper
    {
    }

    public static class Error
    {
        public static string String(RESULT errcode)
        {
            switch (errcode)
            {
                case RESULT.OK: return "No errors.";
                case RESULT.ERR_FILE_BAD: return "Error loading file.";
                case RESULT.ERR_FILE_NOTFOUND: return "File not found.";
                case RESULT.ERR_FORMAT: return "Unsupported file or audio format.";
                case RESULT.ERR_INVALID_HANDLE: return "An invalid object handle was used.";
                case RESULT.ERR_INVALID_PARAM: return "An invalid parameter was passed to this function.";
                case RESULT.ERR_UNINITIALIZED: return "This command failed because System::init was not called.";
                default: return "Unknown error.";
            }
        }
    }

    public static class Factory
    {
        public static RESULT System_Create(out System system)
        {
            system = new System();
            return RESULT.OK;
        }
    }

    // Handles given out to the game, as the native library gives pointers.
    internal static class Handles
    {
        private static readonly Dictionary<IntPtr, object> table = new Dictionary<IntPtr, object>();
        private static long next;

        public static IntPtr Add(object obj)
        {
            lock (table)
            {
                var handle = new IntPtr(++next);
                table.Add(handle, obj);
                return handle;
            }
        }

        public static T Get<T>(IntPtr handle) where T : class
        {
            object obj;
            lock (table)
                table.TryGetValue(handle, out obj);
            return obj as T;
        }

        public static void Remove(IntPtr handle)
        {
            lock (table)
                table.Remove(handle);
        }

        // The call on a handle that no longer answers fails, as in the native library.
        public static RESULT Apply<T>(T data, Action<T> action) where T : class
        {
            if (data == null)
                return RESULT.ERR_INVALID_HANDLE;
            action(data);
            return RESULT.OK;
        }

        public static RESULT Apply<T>(T data, Func<T, RESULT> action) where T : class
        {
            return data == null ? RESULT.ERR_INVALID_HANDLE : action(data);
        }
    }

    public class System
    {
        internal readonly List<ChannelData> channels = new List<ChannelData>();
        internal GroupData master;
        private readonly Stopwatch clock = new Stopwatch();

        // The game loads sounds on its stage loader's thread while the main thread plays them, as the native library allows.
        internal ChannelData[] Channels()
        {
            lock (channels)
                return channels.ToArray();
        }

        internal double Now
        {
            get { return clock.Elapsed.TotalMilliseconds; }
        }

        public RESULT init(int maxchannels, INITFLAGS flags, IntPtr extradriverdata)
        {
            master = new GroupData(this);
            master.handle = Handles.Add(master);
            clock.Start();
            return RESULT.OK;
        }

        public RESULT createSound(string name, MODE mode, out Sound sound)
        {
            sound = default(Sound);
            if (master == null)
                return RESULT.ERR_UNINITIALIZED;
            if (!File.Exists(name))
                return RESULT.ERR_FILE_NOTFOUND;

            // RIFF WAVE: the "fmt " chunk gives the rate, the "data" chunk the sample count
            int rate = 0, blockAlign = 0;
            long dataSize = -1;
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(name)))
                {
                    if (reader.BaseStream.Length < 12 || Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                        return RESULT.ERR_FORMAT;
                    reader.ReadUInt32();
                    if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                        return RESULT.ERR_FORMAT;
                    while (reader.BaseStream.Length - reader.BaseStream.Position >= 8 && dataSize < 0)
                    {
                        string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                        long size = reader.ReadUInt32();
                        long start = reader.BaseStream.Position;
                        if (id == "fmt ")
                        {
                            if (reader.ReadUInt16() != 1)
                                return RESULT.ERR_FORMAT;
                            reader.ReadUInt16();
                            rate = reader.ReadInt32();
                            reader.ReadInt32();
                            blockAlign = reader.ReadUInt16();
                        }
                        else if (id == "data")
                        {
                            dataSize = size;
                        }
                        reader.BaseStream.Position = start + size + (size & 1);
                    }
                }
            }
            catch (EndOfStreamException)
            {
                return RESULT.ERR_FILE_BAD;
            }
            if (rate <= 0 || blockAlign <= 0 || dataSize < 0)
                return RESULT.ERR_FORMAT;

            var data = new SoundData(mode, dataSize / blockAlign * 1000.0 / rate);
            data.system = this;
            data.handle = Handles.Add(data);
            sound = new Sound(data.handle);
            return RESULT.OK;
        }

        public RESULT createChannelGroup(string name, out ChannelGroup channelgroup)
        {
            channelgroup = default(ChannelGroup);
            if (master == null)
                return RESULT.ERR_UNINITIALIZED;
            var data = new GroupData(this);
            data.parent = master;
            data.handle = Handles.Add(data);
            channelgroup = new ChannelGroup(data.handle);
            return RESULT.OK;
        }

        public RESULT playSound(Sound sound, ChannelGroup channelgroup, bool paused, out Channel channel)
        {
            channel = default(Channel);
            var data = Handles.Get<SoundData>(sound.handle);
            if (data == null)
                return RESULT.ERR_INVALID_HANDLE;

            var ch = new ChannelData(this, data);
            ch.group = Handles.Get<GroupData>(channelgroup.handle) ?? master;
            ch.paused = paused;
            ch.clock = Now;
            ch.handle = Handles.Add(ch);
            lock (channels)
                channels.Add(ch);
            channel = new Channel(ch.handle);
            return RESULT.OK;
        }

        public RESULT update()
        {
            double now = Now;
            foreach (var ch in Channels())
            {
                if (ch.released)
                    continue;
                ch.Advance(now);
                while (ch.pendingSyncs.Count > 0 && !ch.released)
                {
                    int index = ch.pendingSyncs[0];
                    ch.pendingSyncs.RemoveAt(0);
                    if (ch.callback != null)
                        ch.callback(ch.handle, CHANNELCONTROL_TYPE.CHANNEL, CHANNELCONTROL_CALLBACK_TYPE.SYNCPOINT,
                            new IntPtr(index), IntPtr.Zero);
                }
                if (ch.ended)
                    ch.Release();
            }
            return RESULT.OK;
        }
    }

    internal class SoundData
    {
        public IntPtr handle;
        public System system;
        public MODE mode;
        public readonly double length;
        public double loopStart, loopEnd;
        public readonly List<SyncPointData> syncPoints = new List<SyncPointData>();

        public SoundData(MODE mode, double length)
        {
            this.mode = mode;
            this.length = length;
            loopEnd = Math.Max(0, length - 1);
        }
    }

    internal class SyncPointData
    {
        public IntPtr handle;
        public double offset;
        public string name;
    }

    internal class GroupData
    {
        public IntPtr handle;
        public readonly System system;
        public GroupData parent;
        public float volume = 1f;
        public bool paused;

        public GroupData(System system)
        {
            this.system = system;
        }

        public bool Contains(GroupData group)
        {
            for (var g = group; g != null; g = g.parent)
                if (g == this)
                    return true;
            return false;
        }
    }

    internal class ChannelData
    {
        public IntPtr handle;
        public readonly System system;
        public readonly SoundData sound;
        public GroupData group;
        public MODE mode;
        public float volume = 1f, pan, pitch = 1f;
        public bool paused, ended, released;
        public double position, loopStart, loopEnd, clock;
        public int direction = 1;
        public CHANNELCONTROL_CALLBACK callback;
        public readonly List<int> pendingSyncs = new List<int>();

        public ChannelData(System system, SoundData sound)
        {
            this.system = system;
            this.sound = sound;
            mode = sound.mode;
            loopStart = sound.loopStart;
            loopEnd = sound.loopEnd;
        }

        public bool Paused
        {
            get
            {
                for (var g = group; g != null; g = g.parent)
                    if (g.paused)
                        return true;
                return paused;
            }
        }

        private bool Looping
        {
            get { return (mode & (MODE.LOOP_NORMAL | MODE.LOOP_BIDI)) != 0 && loopEnd > loopStart; }
        }

        // Brings the position up to the given time, noting the sync points passed.
        public void Advance(double now)
        {
            double elapsed = (now - clock) * pitch;
            clock = now;
            if (ended || Paused || elapsed <= 0)
                return;

            while (elapsed > 0 && !ended)
            {
                double target;
                if (direction < 0)
                {
                    target = position - elapsed;
                    if (target >= loopStart)
                    {
                        position = target;
                        return;
                    }
                    elapsed -= position - loopStart;
                    position = loopStart;
                    direction = 1;
                    continue;
                }

                double limit = Looping && position <= loopEnd ? loopEnd : sound.length;
                target = Math.Min(position + elapsed, limit);
                for (int i = 0; i < sound.syncPoints.Count; i++)
                {
                    double at = sound.syncPoints[i].offset;
                    if (at >= position && at < target)
                        pendingSyncs.Add(i);
                }
                elapsed -= target - position;
                position = target;
                if (position < limit)
                    return;

                if (!Looping)
                {
                    ended = true;
                }
                else if ((mode & MODE.LOOP_BIDI) != 0)
                {
                    direction = -1;
                }
                else
                {
                    position = loopStart;
                }
            }
        }

        public void Settle()
        {
            Advance(system.Now);
        }

        // Frees the channel; the END callback goes out as the native library sends it.
        public void Release()
        {
            if (released)
                return;
            released = ended = true;
            Handles.Remove(handle);
            lock (system.channels)
                system.channels.Remove(this);
            if (callback != null)
                callback(handle, CHANNELCONTROL_TYPE.CHANNEL, CHANNELCONTROL_CALLBACK_TYPE.END, IntPtr.Zero, IntPtr.Zero);
        }
    }

    public struct Sound
    {
        public IntPtr handle;

        public Sound(IntPtr ptr)
        {
            handle = ptr;
        }

        private SoundData Data
        {
            get { return Handles.Get<SoundData>(handle); }
        }

        public RESULT release()
        {
            var self = handle;
            return Handles.Apply(Data, data =>
            {
                foreach (var ch in data.system.Channels())
                    if (ch.sound == data)
                        ch.Release();
                foreach (var point in data.syncPoints)
                    Handles.Remove(point.handle);
                Handles.Remove(self);
            });
        }

        public RESULT getLength(out uint length, TIMEUNIT lengthtype)
        {
            var data = Data;
            length = data == null ? 0 : (uint)data.length;
            return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setMode(MODE mode)
        {
            return Handles.Apply(Data, data => data.mode = mode);
        }

        public RESULT setLoopPoints(uint loopstart, TIMEUNIT loopstarttype, uint loopend, TIMEUNIT loopendtype)
        {
            return Handles.Apply(Data, data =>
            {
                if (loopstart >= loopend || loopend >= data.length)
                    return RESULT.ERR_INVALID_PARAM;
                data.loopStart = loopstart;
                data.loopEnd = loopend;
                return RESULT.OK;
            });
        }

        public RESULT addSyncPoint(uint offset, TIMEUNIT offsettype, string name, out IntPtr point)
        {
            var data = Data;
            point = IntPtr.Zero;
            if (data == null)
                return RESULT.ERR_INVALID_HANDLE;
            var sync = new SyncPointData { offset = offset, name = name };
            sync.handle = Handles.Add(sync);
            data.syncPoints.Add(sync);
            point = sync.handle;
            return RESULT.OK;
        }

        public RESULT getNumSyncPoints(out int numsyncpoints)
        {
            var data = Data;
            numsyncpoints = data == null ? 0 : data.syncPoints.Count;
            return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getSyncPoint(int index, out IntPtr point)
        {
            point = IntPtr.Zero;
            var data = Data;
            if (data == null)
                return RESULT.ERR_INVALID_HANDLE;
            if (index < 0 || index >= data.syncPoints.Count)
                return RESULT.ERR_INVALID_PARAM;
            point = data.syncPoints[index].handle;
            return RESULT.OK;
        }

        // The name comes back cut to namelen - 1 characters, as into a C buffer of namelen bytes.
        public RESULT getSyncPointInfo(IntPtr point, out string name, int namelen, out uint offset, TIMEUNIT offsettype)
        {
            name = "";
            offset = 0;
            var data = Data;
            var sync = Handles.Get<SyncPointData>(point);
            if (data == null || sync == null)
                return RESULT.ERR_INVALID_HANDLE;
            name = sync.name.Length < namelen ? sync.name : sync.name.Substring(0, Math.Max(0, namelen - 1));
            offset = (uint)sync.offset;
            return RESULT.OK;
        }
    }

    public struct Channel
    {
        public IntPtr handle;

        public Channel(IntPtr ptr)
        {
            handle = ptr;
        }

        public bool hasHandle()
        {
            return handle != IntPtr.Zero;
        }

        public void clearHandle()
        {
            handle = IntPtr.Zero;
        }

        // A channel that has played to its end or was stopped no longer answers, as in the native library.
        private ChannelData Data
        {
            get
            {
                var data = Handles.Get<ChannelData>(handle);
                if (data == null)
                    return null;
                data.Settle();
                return data.ended ? null : data;
            }
        }

        public RESULT stop()
        {
            return Handles.Apply(Data, data => data.Release());
        }

        public RESULT isPlaying(out bool isplaying)
        {
            var data = Data;
            isplaying = data != null;
            return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            return Handles.Apply(Data, data => data.paused = paused);
        }

        public RESULT setVolume(float volume)
        {
            return Handles.Apply(Data, data => data.volume = volume);
        }

        public RESULT getVolume(out float volume)
        {
            var data = Data;
            volume = data == null ? 0f : data.volume;
            return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPan(float pan)
        {
            return Handles.Apply(Data, data => data.pan = Math.Max(-1f, Math.Min(1f, pan)));
        }

        public RESULT setPitch(float pitch)
        {
            return Handles.Apply(Data, data => data.pitch = pitch);
        }

        public RESULT setPriority(int priority)
        {
            return Handles.Apply(Data, data => priority < 0 || priority > 256 ? RESULT.ERR_INVALID_PARAM : RESULT.OK);
        }

        public RESULT setMode(MODE mode)
        {
            return Handles.Apply(Data, data =>
            {
                data.mode = mode;
                if ((mode & MODE.LOOP_BIDI) == 0)
                    data.direction = 1;
            });
        }

        public RESULT getPosition(out uint position, TIMEUNIT postype)
        {
            var data = Data;
            position = data == null ? 0 : (uint)data.position;
            return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPosition(uint position, TIMEUNIT postype)
        {
            return Handles.Apply(Data, data =>
            {
                if (position >= data.sound.length)
                    return RESULT.ERR_INVALID_PARAM;
                data.position = position;
                return RESULT.OK;
            });
        }

        public RESULT setLoopPoints(uint loopstart, TIMEUNIT loopstarttype, uint loopend, TIMEUNIT loopendtype)
        {
            return Handles.Apply(Data, data =>
            {
                if (loopstart >= loopend || loopend >= data.sound.length)
                    return RESULT.ERR_INVALID_PARAM;
                data.loopStart = loopstart;
                data.loopEnd = loopend;
                return RESULT.OK;
            });
        }

        public RESULT getLoopPoints(out uint loopstart, TIMEUNIT loopstarttype, out uint loopend, TIMEUNIT loopendtype)
        {
            var data = Data;
            loopstart = data == null ? 0 : (uint)data.loopStart;
            loopend = data == null ? 0 : (uint)data.loopEnd;
            return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getCurrentSound(out Sound sound)
        {
            var data = Data;
            sound = data == null ? default(Sound) : new Sound(data.sound.handle);
            return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setCallback(CHANNELCONTROL_CALLBACK callback)
        {
            return Handles.Apply(Data, data => data.callback = callback);
        }
    }

    public struct ChannelGroup
    {
        public IntPtr handle;

        public ChannelGroup(IntPtr ptr)
        {
            handle = ptr;
        }

        private GroupData Data
        {
            get { return Handles.Get<GroupData>(handle); }
        }

        // Stops every channel in this group and the groups under it.
        public RESULT stop()
        {
            return Handles.Apply(Data, data =>
            {
                foreach (var ch in data.system.Channels())
                    if (data.Contains(ch.group) && !ch.ended)
                        ch.Release();
            });
        }

        // Positions advance up to the moment of the change, and only the unpaused time counts after it.
        public RESULT setPaused(bool paused)
        {
            return Handles.Apply(Data, data =>
            {
                foreach (var ch in data.system.Channels())
                    if (data.Contains(ch.group))
                        ch.Settle();
                data.paused = paused;
            });
        }

        public RESULT getPaused(out bool paused)
        {
            var data = Data;
            paused = data != null && data.paused;
            return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            return Handles.Apply(Data, data => data.volume = volume);
        }

        public RESULT getVolume(out float volume)
        {
            var data = Data;
            volume = data == null ? 0f : data.volume;
            return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT addGroup(ChannelGroup group, bool propagatedspclock, out DSPConnection connection)
        {
            connection = default(DSPConnection);
            var data = Data;
            var child = Handles.Get<GroupData>(group.handle);
            if (data == null || child == null)
                return RESULT.ERR_INVALID_HANDLE;
            if (child.Contains(data))
                return RESULT.ERR_INVALID_PARAM;
            child.parent = data;
            return RESULT.OK;
        }
    }

    public struct DSP
    {
    }

    public struct DSPConnection
    {
    }
}
