/*
 * Component that carries only a serialized name string, set on the object.
 */
using UnityEngine;

public class PurchaseTutorialIdentifier : MonoBehaviour
{
    public string IdentifierName;
}
