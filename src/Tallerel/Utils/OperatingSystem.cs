/*
 * Tells whether the process and the operating system are 64-bit; a 32-bit process on a 64-bit
 * system answers _32bit and _64bit.
 */
using System;

namespace Tallerel.Utils
{
    public static class OperatingSystem
    {
        public static Bitness GetProcessBitness()
        {
            return Environment.Is64BitProcess ? Bitness._64bit : Bitness._32bit;
        }

        public static Bitness GetOSBitness()
        {
            return Environment.Is64BitOperatingSystem ? Bitness._64bit : Bitness._32bit;
        }
    }
}
