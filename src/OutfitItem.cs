/*
 * Unity component that holds an array of bone name strings.
 */
using UnityEngine;

public class OutfitItem : MonoBehaviour
{
    public string[] bones;
}
