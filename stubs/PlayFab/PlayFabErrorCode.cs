// Stand-in for the PlayFab SDK/service: PlayFabErrorCode, the kinds of error the stand-in service answers.
namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        /// <summary>A required field of the request is missing.</summary>
        InvalidParams,
        /// <summary>A client call before a successful login.</summary>
        NotAuthenticated,
        /// <summary>No account has this PlayFab id.</summary>
        AccountNotFound,
        /// <summary>The player is not in the lobby the server names.</summary>
        PlayerNotInGame,
        /// <summary>The store could not be read or written.</summary>
        ServiceUnavailable,
    }
}
