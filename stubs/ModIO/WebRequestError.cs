// Stand-in for the mod service SDK's request error.
namespace ModIO
{
	public class WebRequestError
	{
		public int webRequestResponseCode;

		public string errorMessage;

		public string displayMessage;

		public bool isRequestUnresolvable;

		public static WebRequestError GenerateLocal(string errorMessage)
		{
			WebRequestError error = new WebRequestError();
			error.webRequestResponseCode = 0;
			error.errorMessage = errorMessage;
			error.displayMessage = errorMessage;
			error.isRequestUnresolvable = true;
			return error;
		}
	}
}
