// Stand-in for WinRing0's managed wrapper (OpenLibSys.Ols), outside code that no registry serves:
// a small working replacement with only the members that Core calls. It calls the WinRing0
// library's own exports; where that library can't be loaded, GetDllStatus() is non-zero and
// nothing throws.
using System;
using System.Runtime.InteropServices;

namespace OpenLibSys
{
    public class Ols
    {
        private const string dllName = "WinRing0.dll";

        /// <summary>
        /// Status returned while the WinRing0 library could not be loaded or initialised.
        /// </summary>
        private const uint DLL_NOT_LOADED = 1;

        private static Ols instance;

        private bool loaded;

        [DllImport(dllName, EntryPoint = "InitializeOls")]
        private static extern int InitializeOls();

        [DllImport(dllName, EntryPoint = "GetDllStatus")]
        private static extern uint GetDllStatusNative();

        [DllImport(dllName, EntryPoint = "RdmsrTx")]
        private static extern int RdmsrTxNative(uint index, ref uint eax, ref uint edx, UIntPtr threadAffinityMask);

        private Ols()
        {
            try
            {
                loaded = InitializeOls() != 0;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException || e is BadImageFormatException)
            {
                loaded = false;
            }
        }

        /// <summary>
        /// The library is initialised once and the same wrapper is handed to every caller.
        /// </summary>
        public static Ols CreateIntance()
        {
            if (instance == null)
            {
                instance = new Ols();
            }
            return instance;
        }

        public uint GetDllStatus()
        {
            return loaded ? GetDllStatusNative() : DLL_NOT_LOADED;
        }

        public int RdmsrTx(uint index, ref uint eax, ref uint edx, UIntPtr threadAffinityMask)
        {
            return RdmsrTxNative(index, ref eax, ref edx, threadAffinityMask);
        }
    }
}
