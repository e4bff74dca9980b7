/*
 * Concrete loading screen, using its own type as the singleton parameter.
 */
using UnityEngine;

public class LoadingScreen : LoadingScreenBase<LoadingScreen>
{

}
