using System;
using System.Runtime.InteropServices;

/// <summary>
/// Native helpers of the assembly's global module.
/// </summary>
internal partial class Module1
{
    public static unsafe void DeleteNativeBuffer(void* buffer)
    {
        Marshal.FreeHGlobal((IntPtr)buffer);
    }

    /// <summary>
    /// A short string keeps its characters in the inline buffer, a longer one on the heap.
    /// </summary>
    public static unsafe sbyte* GetAnsiChars(std.AnsiStringData* data)
    {
        return data->Reserved < std.AnsiStringData.BufferSize ? data->Buffer : data->Pointer;
    }

    public static unsafe char* GetWideChars(std.WideStringData* data)
    {
        return data->Reserved < std.WideStringData.BufferSize ? data->Buffer : data->Pointer;
    }
}

namespace std
{
    /// <summary>
    /// A native std::string: its layout is AnsiStringData.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct AnsiStdString
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct WideStdString
    {
    }

    /// <summary>
    /// The characters (inline while the capacity is under BufferSize, else through Pointer), the
    /// length, and the capacity.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 32)]
    internal unsafe struct AnsiStringData
    {
        public const int BufferSize = 16;
        [FieldOffset(0)] public fixed sbyte Buffer[BufferSize];
        [FieldOffset(0)] public sbyte* Pointer;
        [FieldOffset(16)] public ulong Size;
        [FieldOffset(24)] public ulong Reserved;
    }

    [StructLayout(LayoutKind.Explicit, Size = 32)]
    internal unsafe struct WideStringData
    {
        public const int BufferSize = 8;
        [FieldOffset(0)] public fixed char Buffer[BufferSize];
        [FieldOffset(0)] public char* Pointer;
        [FieldOffset(16)] public ulong Size;
        [FieldOffset(24)] public ulong Reserved;
    }
}
