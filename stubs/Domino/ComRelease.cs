// Part of the Lotus Notes COM interop stand-in, compiled into the reader (TORTEZA.NSFReader), not into Interop.Domino.
// Why it is here: the reader releases Domino objects with Marshal.ReleaseComObject, which throws for objects that are not
// COM objects (ArgumentException on Windows, PlatformNotSupportedException under Mono/.NET on Linux), and the stand-in's
// objects are plain .NET objects. This global alias makes every unqualified `Marshal.` in the reader bind to ComRelease,
// ahead of `using System.Runtime.InteropServices;`, so those calls stay as written. Fully qualified
// System.Runtime.InteropServices.Marshal calls are not affected.
global using Marshal = TORTEZA.NSFReader.ComRelease;

using System;

namespace TORTEZA.NSFReader
{
    internal static class ComRelease
    {
        /// <summary>Releases a real COM object; does nothing (returns 0) for the stand-in's objects or null.</summary>
        public static int ReleaseComObject(object o)
        {
            if (o == null || !System.Runtime.InteropServices.Marshal.IsComObject(o))
            {
                return 0;
            }
            return System.Runtime.InteropServices.Marshal.ReleaseComObject(o);
        }

        public static IntPtr AllocCoTaskMem(int cb)
        {
            return System.Runtime.InteropServices.Marshal.AllocCoTaskMem(cb);
        }

        public static void FreeCoTaskMem(IntPtr ptr)
        {
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptr);
        }
    }
}
