/*
 * Content, additional text, recipients and a data string, set together by the constructor; the
 * fields stay public and writable.
 */
namespace online.common.services.accounts
{
	public class SendMessageData
	{
		public SendMessageData(string content, string additionalMessage, string[] to, string data)
		{
			this.content = content;
			this.additionalMessage = additionalMessage;
			this.to = to;
			this.data = data;
		}

		public string content;
		public string additionalMessage;
		public string[] to;
		public string data;
	}
}
