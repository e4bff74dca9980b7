/*
 * Declares a screen class whose body adds no members of its own.
 */
using UnityEngine;

public class GiftBoxGive : UISingletonScreen<GiftBoxGive>
{
}
