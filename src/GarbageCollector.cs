/*
 * Forces garbage collections on a fixed frame interval while the game is not loading. The
 * interval, generation and collection mode are shown as three MoonBug debug entries. Each entry's
 * callback steps its value and calls UpdateMoonbug, which removes and re-adds all three so their
 * labels show the current values.
 */
using UnityEngine;
using System;

public class GarbageCollector : SingletonMonoBehaviour<GarbageCollector>
{
	const int kMaxGeneration = 3;

	public GCCollectionMode collectionMode = GCCollectionMode.Default;
	public int collectionFrames = 5;
	public int generation = kMaxGeneration;

	int m_FrameFunc = -1;
	int m_GenerationFunc = -1;
	int m_CollectionModeFunc = -1;
	
	void Start()
	{
		// Wraps the inspector value into 0..2, so the default of 3 becomes generation 0.
		generation = generation % kMaxGeneration;
		UpdateMoonbug();
	}
	void UpdateMoonbug()
	{
		if (m_FrameFunc != -1)
			MoonBug.RemoveFunction(m_FrameFunc);
		m_FrameFunc = MoonBug.AddFunction(-1, "GC Frames: " + collectionFrames, ChangeFramesCallback);
		if (m_GenerationFunc != -1)
			MoonBug.RemoveFunction(m_GenerationFunc);
		m_GenerationFunc = MoonBug.AddFunction(-1, "GC Generation: " + generation, ChangeGenerationCallback);
		if (m_CollectionModeFunc != -1)
			MoonBug.RemoveFunction(m_CollectionModeFunc);
		m_CollectionModeFunc = MoonBug.AddFunction(-1, "GC Mode: " + collectionMode, ChangeModeCallback);
	}

	void ChangeModeCallback()
	{
		collectionMode = (GCCollectionMode)(((int)collectionMode+1)%((int)GCCollectionMode.Optimized+1));
        UpdateMoonbug();
	}
	void ChangeGenerationCallback()
	{
		generation = (generation + 1) % kMaxGeneration;
        UpdateMoonbug();
	}
    void ChangeFramesCallback()
    {
        if (collectionFrames > 20)
            collectionFrames -= 5;
        else
            collectionFrames--;
        // Stepping from 1 gives 0, which turns collection off; the next press gives -1, which
        // wraps round to 60.
        if (collectionFrames < 0) collectionFrames = 60;
        UpdateMoonbug();
    }
    
	void Update()
	{
		// The collectionFrames > 0 check also keeps the modulo from dividing by zero.
		if(!GameController.Instance.isLoading &&
		    collectionFrames > 0 &&
		    Time.frameCount % collectionFrames == 0)
		{
			GC.Collect( generation , collectionMode );
		}
	}
}
