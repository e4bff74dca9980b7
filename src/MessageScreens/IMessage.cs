namespace MessageScreens
{
	/// <summary>
	/// A screen that MessageManager shows on the main menu when it reports itself ready.
	/// </summary>
	public interface IMessage
	{
		bool IsScreenActive { get; }

		void MessageSetup(MessageManager.MessageData pMsg);

		bool ReadyToDisplayMessage();

		void OnMessageManagerWillShow();

		void OnTestMessage(out object pMessageData);
	}
}
