/*
 * On enable, sends tween reset messages to this object and, when m_IncludeChildren is set, to its
 * children as well; objects without a matching method ignore them.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Reset Panel")]
public class ResetPanel : MonoBehaviour
{
    public bool m_IncludeChildren = true;

    void OnEnable()
    {
        DoReset();
    }

    public void DoReset()
    {
        if (m_IncludeChildren)
        {
            // PlayForward first sets each NGUI tween to the forward direction, so ResetToBeginning
            // returns it to its start value; playback then resumes forward.
            BroadcastMessage("PlayForward", SendMessageOptions.DontRequireReceiver);
            BroadcastMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
            BroadcastMessage("PlayForward", SendMessageOptions.DontRequireReceiver);
            BroadcastMessage("Reset", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            SendMessage("PlayForward", SendMessageOptions.DontRequireReceiver);
            SendMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
            SendMessage("PlayForward", SendMessageOptions.DontRequireReceiver);
            SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
        }
    }


}
