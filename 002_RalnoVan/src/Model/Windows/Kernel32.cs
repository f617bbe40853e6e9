using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace RalnoVan.Model.Windows {
    /// <summary>
    /// Opening a device path (kernel32.dll). Strings go as UTF-16 (CharSet.Unicode, the W entry
    /// point), which Mono marshals the same way. The handle is closed by disposing the
    /// SafeFileHandle.
    /// </summary>
    public static class Kernel32 {
        public const uint GenericRead = 0x80000000;
        public const uint GenericWrite = 0x40000000;
        public const uint FileShareRead = 0x1;
        public const uint FileShareWrite = 0x2;
        public const uint OpenExisting = 3;
        public const uint FileFlagOverlapped = 0x40000000;

        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes,
            uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);
    }
}
