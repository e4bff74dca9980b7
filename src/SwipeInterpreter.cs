using UnityEngine;

/// <summary>
/// Samples the input every frame so that no touch begins or ends unseen; readers ask its
/// InputController what happened this frame.
/// </summary>
public class SwipeInterpreter : SingletonMonoBehaviour<SwipeInterpreter>
{
    private InputController m_InputController = new InputController();

    public InputController InputController
    {
        get { return m_InputController; }
    }

    private void Update()
    {
        m_InputController.Refresh();
    }
}
