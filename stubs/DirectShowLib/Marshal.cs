// Stand-in for the COM release that DirectShowLib's callers do: these machines have no COM, and Mono's
// Marshal.ReleaseComObject refuses the stand-in's plain objects. This class lies in the global namespace, so the
// DXLib files find it before System.Runtime.InteropServices.Marshal; its other members hand on to that class.
using System;

public static class Marshal
{
    public static int ReleaseComObject(object o)
    {
        return 0;
    }

    public static object PtrToStructure(IntPtr ptr, Type structureType)
    {
        return System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, structureType);
    }

    public static void Copy(IntPtr source, short[] destination, int startIndex, int length)
    {
        System.Runtime.InteropServices.Marshal.Copy(source, destination, startIndex, length);
    }
}
