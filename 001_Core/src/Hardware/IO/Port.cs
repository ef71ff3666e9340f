/*
 * Wraps raw I/O-port reads and writes from the native inpout32 library. The library is loaded on
 * the first call, so a missing DLL surfaces as an exception at that call.
 */
using System.Runtime.InteropServices;

namespace Core.Hardware.IO
{
    public class Port
    {
        [DllImport("inpout32.dll", EntryPoint = "Out32")]
        static extern void Output32(int adress, int value);

        [DllImport("inpout32.dll", EntryPoint = "Inp32")]
        static extern int Input32(int adress);

        public int Imput(int adress)
        {
            return Input32(adress);
        }

        public void  Output(int adress, int value)
        {
            Output32(adress, value);
        }
        
    }
}
