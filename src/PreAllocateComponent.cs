/*
 * Grows the managed heap by allocating a chosen number of megabytes in kilobyte arrays, then
 * dropping them and optionally forcing a collection. A debug window drawn in OnGUI shows memory
 * figures captured at Awake beside current ones and lets the size be typed in and tried. Close &
 * Allocate stores the size, allocates with a collection and runs the callback given to
 * ShowDebugWindow.
 */
using System;
using UnityEngine;

public class PreAllocateComponent : MonoBehaviour
{
    /// <summary>
    /// Size in megabytes used by the instance Preallocate; zero allocates nothing.
    /// </summary>
    public int m_PreallocMegabytes = 0;

    bool m_ShowDebugWindow = false;
    Action m_CloseDebugWindowAction;
    private Rect m_DebugWindow;

    /// <summary>
    /// Captured in Awake, so it reflects memory before any pre-allocation triggered from Start.
    /// </summary>
    MemorySnapshot m_StartupMemory;
    string m_TextEntryAllocate = string.Empty;

    private void Awake()
    {
        m_StartupMemory = new MemorySnapshot();
    }

    public void Preallocate(bool lForceGarbageCollect)
    {
        Preallocate(m_PreallocMegabytes, lForceGarbageCollect);
    }

    public static void Preallocate(int lNumMegabytes, bool lForceGarbageCollect)
    {
        Debug.Log("Pre-allocating " + lNumMegabytes);
        // Each HeapObject holds 1024 byte arrays of 1024 bytes, so 50 megabytes means 50 ×
        // 1,048,576 = 52,428,800 bytes of array data plus object overhead.
        var lPreAllocBlock = new HeapObject[lNumMegabytes];
        for (int i = 0; i < lPreAllocBlock.Length; i++)
        {
            lPreAllocBlock[i] = new HeapObject(1024);
        }
        // Dropping the only reference leaves every block unreachable, so the optional collection
        // can reclaim them.
        lPreAllocBlock = null;

        if (lForceGarbageCollect)
        {
            System.GC.Collect();
        }
    }

    public void ShowDebugWindow(Action lOnClose)
    {
        m_CloseDebugWindowAction = lOnClose;
        m_ShowDebugWindow = true;
        m_TextEntryAllocate = m_PreallocMegabytes.ToString();
    }

    private void OnGUI()
    {

        if (m_ShowDebugWindow)
        {
            // A zero height means the rect was never set, so the window gets its default position
            // and size on first show.
            if (m_DebugWindow.height == 0)
                m_DebugWindow = new Rect(20, 20, 300, 100);

            m_DebugWindow = GUILayout.Window(0, m_DebugWindow, DrawDebugWindow, "PreAllocate");
        }
    }

    class HeapObject
    {
        private object[] m_Kilobytes;

        public HeapObject(int lKilobytes)
        {
            m_Kilobytes = new object[lKilobytes];
            for (int i = 0; i < lKilobytes; i++)
            {
                m_Kilobytes[i] = new byte[1024];
            }
        }
    }


    class MemorySnapshot
    {
        /// <summary>
        /// Field initialisers read every figure when the object is constructed, so each instance is
        /// a point-in-time snapshot.
        /// </summary>
        public long m_ProfilerUsedSize = UnityEngine.Profiler.GetMonoUsedSize();
        public long m_ProfilerHeapSize = UnityEngine.Profiler.GetMonoHeapSize();
        public long m_ProfilerTotalAlloc = UnityEngine.Profiler.GetTotalAllocatedMemory();
        public long m_ProfilerTotalReserved = UnityEngine.Profiler.GetTotalReservedMemory();
        public long m_GCTotalMemory = System.GC.GetTotalMemory(false);
        public long m_ProfilerUsedHeapSize = UnityEngine.Profiler.usedHeapSize;
    }

    private void LayoutMemorySnapshot(string lTitle, MemorySnapshot lSnapshot)
    {
        GUILayout.BeginVertical("Box");

        GUILayout.Label(lTitle);

        GUILayout.Space(4);

        GUILayout.Label(string.Format("Mono Heap: {0} / {1}", FormatMegabytes(lSnapshot.m_ProfilerUsedSize), FormatMegabytes( lSnapshot.m_ProfilerHeapSize)));

        GUILayout.Label(string.Format("Total: {0} / {1}", FormatMegabytes(lSnapshot.m_ProfilerTotalAlloc), FormatMegabytes( lSnapshot.m_ProfilerTotalReserved)));

        GUILayout.Label("Used Size (Profile only): " + FormatMegabytes(lSnapshot.m_ProfilerUsedHeapSize));

        GUILayout.Space(4);

        GUILayout.Label("GC Total Memory: " + FormatMegabytes(lSnapshot.m_GCTotalMemory));

        GUILayout.Space(4);

        GUILayout.EndVertical();
    }

    private void DrawDebugWindow(int id)
    {

        // A fresh snapshot is taken on every GUI pass, so the Current figures follow the window's
        // redraws.
        MemorySnapshot lSnapshot = new MemorySnapshot();

        LayoutMemorySnapshot("Startup", m_StartupMemory);

        GUILayout.Space(4f);

        LayoutMemorySnapshot("Current", lSnapshot);

        GUILayout.Space(8f);

        GUILayout.BeginHorizontal();
        
            GUILayout.Label("Allocate MB:");
            m_TextEntryAllocate = GUILayout.TextField(m_TextEntryAllocate);

            float lAllocateMB;
            // The button test comes first, so the text is parsed only when clicked. The float is
            // truncated, so 12.9 becomes 12, and unparsable text does nothing.
            if (GUILayout.Button("Allocate") && float.TryParse(m_TextEntryAllocate, out lAllocateMB))
            {
                m_PreallocMegabytes = (int)lAllocateMB;
                Preallocate(false);
            } 
        GUILayout.EndHorizontal();

        GUILayout.Space(4);

        GUILayout.BeginHorizontal();
            if (GUILayout.Button("Garbage Collect Now"))
            {
                System.GC.Collect();
            }
        GUILayout.EndHorizontal();

        GUILayout.Space(4f);

        float lAllocateMB2;
        if (GUILayout.Button("Close & Allocate") && float.TryParse(m_TextEntryAllocate, out lAllocateMB2))
        {
            m_PreallocMegabytes = (int)lAllocateMB2;
            // Unlike the Allocate button, this forces a collection before the window closes and
            // the callback runs.
            Preallocate(true);
            m_ShowDebugWindow = false;
            if (m_CloseDebugWindowAction != null)
                m_CloseDebugWindowAction();
        }

        GUI.DragWindow();
    }

    private string FormatMegabytes(long pBytes)
    {
        // Bytes to mebibytes with two decimals, e.g. 1,572,864 gives 1.50mb.
        return ((float)pBytes / 1024f / 1024f).ToString("f2") + "mb";
    }


}
