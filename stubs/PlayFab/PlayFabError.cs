// Stand-in for the PlayFab SDK/service: PlayFabError, the error a call answers instead of its result.
namespace PlayFab
{
    public class PlayFabError
    {
        /// <summary>The call that failed, e.g. "/Client/LoginWithCustomID".</summary>
        public string ApiEndpoint;
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public PlayFabError(string apiEndpoint, PlayFabErrorCode error, string errorMessage)
        {
            ApiEndpoint = apiEndpoint;
            Error = error;
            ErrorMessage = errorMessage;
        }

        public string GenerateErrorReport()
        {
            return ApiEndpoint + ": " + Error + ": " + ErrorMessage;
        }
    }
}
