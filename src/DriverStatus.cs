/*
 * Sequential, one-byte-packed interop layout of a native status record: two status bytes, then
 * reserved arrays of two bytes and two uints, marshalled as 12 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 状态码结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DriverStatus
    {
        public Byte bDriverError;
        public Byte bIDEStatus;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Byte[] bReserved;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] dwReserved;
    }

}
