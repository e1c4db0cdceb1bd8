/*
 * The outcome of one request: the answer text, the HTTP status (0 when nothing answered) and,
 * when nothing answered, the reason. Success is an answered 2xx status.
 */
namespace SOLNOTEC.Support
{
	public class SendStatus
	{
		private string answer = string.Empty;
		private int status;
		private string reason = string.Empty;

		public void Set(string answer)
		{
			this.answer = answer;
		}

		public void Set(int statusCode)
		{
			status = statusCode;
		}

		public void SetNoAnswerReason(string reason)
		{
			this.reason = reason;
		}

		public int StatusCode()
		{
			return status;
		}

		public bool Success()
		{
			return status >= 200 && status < 300;
		}

		public bool Unanswered()
		{
			return status == 0;
		}

		public string StringValue()
		{
			return answer;
		}

		public string NoAnswerReason()
		{
			return reason;
		}
	}
}
