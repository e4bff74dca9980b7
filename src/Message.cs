using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Message box with an OK button, or Yes and No. A message asked for while another is open waits
/// until that one is closed.
/// </summary>
public class Message : UISingletonScreen<Message>
{
	private class Request
	{
		public string m_Title;
		public string m_Message;
		public string m_SpriteName;
		public bool m_YesNo;
		public Action m_OkOrYes;
		public Action m_No;
	}

	public UILabel m_TitleLabel;
	public UILabel m_MessageLabel;
	public UISprite m_Icon;
	public GameObject m_OkButton;
	public GameObject m_YesButton;
	public GameObject m_NoButton;

	private Request m_Current;

	private List<Request> m_Queue = new List<Request>();

	protected override string m_ScreenName { get { return "Message"; } }

	public void DisplaySimpleMessage(string pTitle, string pMessage, Action pCallback = null, string pSpriteName = null)
	{
		Display(new Request { m_Title = pTitle, m_Message = pMessage, m_OkOrYes = pCallback, m_SpriteName = pSpriteName });
	}

	public void DisplayYesNoMessage(string pTitle, string pMessage, Action pYesCallback, Action pNoCallback)
	{
		Display(new Request { m_Title = pTitle, m_Message = pMessage, m_YesNo = true, m_OkOrYes = pYesCallback, m_No = pNoCallback });
	}

	private void Display(Request pRequest)
	{
		if (IsScreenActive)
		{
			m_Queue.Add(pRequest);
			return;
		}
		m_Current = pRequest;
		m_Popup = true;
		ShowMenu();
		m_TitleLabel.text = pRequest.m_Title;
		m_MessageLabel.text = pRequest.m_Message;
		bool lHasIcon = SingletonMonoBehaviour<UI>.Instance.SetSprite(m_Icon, pRequest.m_SpriteName);
		m_Icon.gameObject.SetActive(lHasIcon);
		m_OkButton.SetActive(!pRequest.m_YesNo);
		m_YesButton.SetActive(pRequest.m_YesNo);
		m_NoButton.SetActive(pRequest.m_YesNo);
	}

	public void OkButtonCallback()
	{
		Close(true);
	}

	public void YesButtonCallback()
	{
		Close(true);
	}

	public void NoButtonCallback()
	{
		Close(false);
	}

	protected override void BackButton()
	{
		// Back answers No to a question and dismisses a simple message.
		Close(m_Current == null || !m_Current.m_YesNo);
	}

	/// <summary>
	/// The box is hidden before the answer's callback runs, so the callback may open another.
	/// </summary>
	private void Close(bool pOkOrYes)
	{
		Request lRequest = m_Current;
		m_Current = null;
		HideMenu();
		if (lRequest != null)
		{
			Action lCallback = pOkOrYes ? lRequest.m_OkOrYes : lRequest.m_No;
			if (lCallback != null)
			{
				lCallback();
			}
		}
		if (!IsScreenActive && m_Queue.Count > 0)
		{
			Request lNext = m_Queue[0];
			m_Queue.RemoveAt(0);
			Display(lNext);
		}
	}
}
