/*
 * Times the current run: Update adds frame time while a run is active, the game controller's run
 * events start and stop the clock, and reset zeroes it.
 */
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public class StatsController : SingletonMonoBehaviour<StatsController> {

	[SerializeField]
	[Header("Stats")]
	private float _runTime;

	private bool isRunning = false;
    public float runTime
	{
		get { return _runTime; }
	}

	private void Start()
	{
        SingletonMonoBehaviour<GameController>.Instance.OnRunWillStart += OnRunWillStart;
        SingletonMonoBehaviour<GameController>.Instance.OnRunWillEnd += OnRunWillEnd;
        SingletonMonoBehaviour<GameController>.Instance.OnRunWillReset += OnRunReset;
	}

	private void Update()
	{
		if( isRunning )
		{
            _runTime += Time.deltaTime;
		}
	}

	private void OnRunWillStart(ResourceMan.Context pTheme)
	{
		isRunning = true;
	}

	/// <summary>
	/// Stopping keeps the accumulated time readable until a reset.
	/// </summary>
	private void OnRunWillEnd()
	{
		isRunning = false;
	}

    //Reset time
	private void OnRunReset()
	{
        _runTime = 0;
	}
}
