/*
 * Declares static entry points whose bodies are supplied by the hosting runtime through
 * InternalCall rather than written in C#. They cover setup, mounting, committing and unmounting
 * save data, toggling boost mode, and querying the controller style. Mount reports success as a
 * bool, and callers can check it before using SavePath.
 */
using System.Runtime.CompilerServices;

namespace MelneTia.src.Switch
{
    static class NSwitch
    {
        /// <summary>
        /// Root prefix for save file paths.
        /// </summary>
        public const string SavePath = "save:/";

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern void Init();

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern bool Mount();

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern void CommitSaveData();

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern void Unmount();

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern void EnableBoostMode();

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern void DisableBoostMode();

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern void TestControllerStyle();

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern bool IsProControllerStyle();
    }
}
