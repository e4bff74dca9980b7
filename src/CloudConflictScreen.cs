/*
 * Shows a save conflict between a local and a remote cloud document side by side and passes the
 * player's pick to a callback supplied by the caller. Initialise must run before ShowMenu.
 * ShowMenu chooses whether to label the saves by date or by time, then fills one grid per document
 * with summary panels. Either button callback hands the chosen document on, hides the screen
 * (which clears the stored state and the panels) and logs metrics.
 */
using System;
using System.Collections.Generic;
using EvneDor;
using EvneDor.CloudDocument.Core;
using UnityEngine;

public class CloudConflictScreen : UISingletonScreen<CloudConflictScreen> {
	
	public GameObject m_DataPanel;
	public UIGrid m_LocalGrid;
	public UIGrid m_CloundGrid;

	private Action<CloudDocument> m_AcceptState;
	private CloudDocument m_LocalCloudDocument;
	private CloudDocument m_RemoteCloudDocument;
	/// <summary>
	/// ShowMenu sets this before Populate reads it, so both documents are labelled the same way.
	/// </summary>
	private bool m_DisplayDate = true;

	protected override string m_ScreenName {
		get {
			return "CloudConflict";
		}
	}

	public bool IsInitialisedCorrectly()
	{
		return this.m_LocalCloudDocument != null && this.m_RemoteCloudDocument != null;
	}

	public override void ShowMenu()
	{
		// The short date strings are compared. For example, two saves at 9:00 and 17:00 on the
		// same day match, so their times are shown instead of one identical date.
		if (FuzzNetTime.EpochToDateTime(this.m_LocalCloudDocument.Timestamp, true).ToShortDateString() == FuzzNetTime.EpochToDateTime(this.m_RemoteCloudDocument.Timestamp, true).ToShortDateString())
		{
			this.m_DisplayDate = false;
		}
		else
		{
			this.m_DisplayDate = true;
		}
		Populate (m_LocalGrid.transform.parent, m_LocalGrid, m_LocalCloudDocument);
		Populate (m_CloundGrid.transform.parent, m_CloundGrid, m_RemoteCloudDocument);
		base.ShowMenu ();
	}

	public override void HideMenu()
	{
		// Once the documents are cleared, IsInitialisedCorrectly returns false until Initialise is
		// called again.
		this.m_LocalCloudDocument = null;
		this.m_RemoteCloudDocument = null;
		this.m_AcceptState = null;
		Generic.DestroyChildren (m_LocalGrid.transform);
		Generic.DestroyChildren (m_CloundGrid.transform);
		base.HideMenu ();
	}

	public void Initialise(CloudDocument local, CloudDocument remote, Action<CloudDocument> acceptState)
	{
		// Null input is only logged, and the values are still stored.
		if (local == null || remote == null)
		{
			Debug.LogError ("Cannot initialise CloudConflictScreen with null cloud documents!");
		}
		m_LocalCloudDocument = local;
		m_RemoteCloudDocument = remote;
		m_AcceptState = acceptState;
	}

	public void UseLocal_Callback()
	{
		Accept (true);
	}

	public void UseCloud_Callback()
	{
		Accept (false);
	}

	private void Accept(bool lLocal)
	{
		CloudDocument tSelectedCloudDocument = lLocal ? m_LocalCloudDocument : m_RemoteCloudDocument;
		if (tSelectedCloudDocument != null) 
		{
			// The callback runs before HideMenu, because HideMenu nulls m_AcceptState and both
			// documents.
			m_AcceptState (tSelectedCloudDocument);
		}
		HideMenu ();

		// Metrics are logged for either choice, even when the selected document was null and no
		// callback ran.
		SingletonMonoBehaviour<User>.Instance.LogMetricCloudDataUsed ();

		Dictionary<string, string> tMetricParameters = new Dictionary<string, string> ();
		if (lLocal) {
			tMetricParameters.Add ("Choice", "Local");
		} else {
			tMetricParameters.Add ("Choice", "Remote");
		}
		MetricsManager.LogEventWithParameters ("CloudData Conflict", tMetricParameters, false);
	}

	private void Populate(Transform lRoot, UIGrid lGrid, CloudDocument lDoc)
	{
		if (lRoot != null && lGrid != null && lDoc != null && lDoc.Content != null)
		{
			DateTime tTimeOfSave = FuzzNetTime.EpochToDateTime (lDoc.Timestamp, true);
			if (m_DisplayDate)
			{
				lRoot.FindChild("LocalDateTimePanel/Time Label").GetComponent<UILabel>().text = tTimeOfSave.ToShortDateString();
			}
			else
			{
				lRoot.FindChild("LocalDateTimePanel/Time Label").GetComponent<UILabel>().text = tTimeOfSave.ToShortTimeString();
			}

			// Each key that is present adds one panel, in this order, and missing keys are
			// skipped, so the two grids can differ in length.
			if (lDoc.Content.ContainsKey("Currency_Coins"))
			{
				DisplayItem(lGrid.transform, "Icon_Graphic_Coin", ((int)lDoc.Content["Currency_Coins"]).ToString());
			}

			if (lDoc.Content.ContainsKey("Currency_Gems"))
			{
				DisplayItem(lGrid.transform, "Icon_Graphic_Gem", ((int)lDoc.Content["Currency_Gems"]).ToString());
			}

			if (lDoc.Content.ContainsKey("BestScore"))
			{
				DisplayItem(lGrid.transform, "Icon_Graphic_Score", ((int)lDoc.Content["BestScore"]).ToString());
			}

			if (lDoc.Content.ContainsKey("MissionLevel"))
			{
				DisplayItem(lGrid.transform, "quests_icon", "x" + ((int)lDoc.Content["MissionLevel"]).ToString());
			}

			if (lDoc.Content.ContainsKey("OwnedItems"))
			{
				// Counts the comma-separated entries, so "a,b,c" gives 3.
				DisplayItem(lGrid.transform, "Icon_Shop", ((string)lDoc.Content["OwnedItems"]).Split(',').Length.ToString());
			}

			// Asks the grid to lay out the panels just added.
			lGrid.repositionNow = true;
		}
		else
		{
			Debug.LogError ("CloudConflictScreen - Populate Has NULL Data");
		}
	}

	private void DisplayItem(Transform lGrid, string lSpriteName, string lAmount)
	{
		// Clones the template panel under the grid, then fills its "Sprite" and "Amount" children.
		GameObject tInstance = Instantiate (m_DataPanel);
		Generic.ObjectAttach (tInstance.transform, lGrid);

		//Set Sprite
		SingletonMonoBehaviour<UI>.Instance.SetSprite (tInstance.transform.FindChild ("Sprite").GetComponent<UISprite> (), lSpriteName);

		//Show Amount
		tInstance.transform.FindChild ("Amount").GetComponent<UILabel> ().text = lAmount;
	}

	protected override void BackButton()
	{
		// The back button only logs and does not close the screen.
		MoonBug.Log ("Ignored back button in " + ScreenName, false);
	}

}
