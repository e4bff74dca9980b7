// Stands in for the threads of the network/SDK services: hands their answers to the game on a later frame of the engine's loop.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class ServiceLoop : MonoBehaviour
{
    private struct Pending
    {
        public int Frame;
        public Action Answer;
    }

    private static ServiceLoop s_Instance;

    private readonly List<Pending> m_Pending = new List<Pending>();

    public static void Later(Action pAnswer)
    {
        if (s_Instance == null)
        {
            GameObject lObject = new GameObject("ServiceLoop");
            DontDestroyOnLoad(lObject);
            s_Instance = lObject.AddComponent<ServiceLoop>();
        }
        s_Instance.m_Pending.Add(new Pending { Frame = Time.frameCount, Answer = pAnswer });
    }

    private void Update()
    {
        // Answers queued during this frame wait for the next one; answers may queue further answers.
        List<Pending> lDue = m_Pending.FindAll(p => p.Frame < Time.frameCount);
        m_Pending.RemoveAll(p => p.Frame < Time.frameCount);
        for (int i = 0; i < lDue.Count; i++)
        {
            lDue[i].Answer();
        }
    }
}
