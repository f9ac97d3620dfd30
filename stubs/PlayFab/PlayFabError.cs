// Stand-in for the PlayFab SDK's error answer and error codes.
using System.Collections.Generic;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        InvalidParams, AccountNotFound, NotAuthenticated, NameNotAvailable, ItemNotFound,
        WrongVirtualCurrency, WrongPrice, InsufficientFunds, InvalidReceipt, ReceiptAlreadyUsed
    }

    public class PlayFabError
    {
        public int HttpCode = 400;
        public string HttpStatus = "BadRequest";
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        /// <summary>
        /// Only the code and message; the SDK's report also lists each ErrorDetails entry.
        /// </summary>
        public string GenerateErrorReport() => Error + ": " + ErrorMessage;
    }
}
