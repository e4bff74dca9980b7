/*
 * Disables the game's back button for as long as this object is enabled.
 */
using UnityEngine;

public class PurchaseTutorialBackBlocker : MonoBehaviour 
{

    void OnEnable()
    {
        GameController.Instance.BackButtonEnabled = false;
    }

    void OnDisable()
    {
        GameController.Instance.BackButtonEnabled = true;
    }
}
