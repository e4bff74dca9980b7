// Stands in for UnityEngine.Screen, SleepTimeout, SystemInfo, Profiler and Caching on a fixed portrait device.
using System;

namespace UnityEngine
{
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "device-" + Environment.MachineName; } }
    }

    // Old Unity kept the profiler in the UnityEngine namespace; the numbers come from the GC.
    public static class Profiler
    {
        public static long usedHeapSize { get { return GC.GetTotalMemory(false); } }
        public static long GetMonoUsedSize() { return GC.GetTotalMemory(false); }
        public static long GetMonoHeapSize() { return GC.GetGCMemoryInfo().HeapSizeBytes; }
        public static long GetTotalAllocatedMemory() { return GC.GetTotalMemory(false); }
        public static long GetTotalReservedMemory() { return GC.GetGCMemoryInfo().TotalCommittedBytes; }
    }

    public static class Caching
    {
        // There is no asset-bundle cache here, so there is nothing to clean.
        public static bool CleanCache() { return true; }
    }
}
