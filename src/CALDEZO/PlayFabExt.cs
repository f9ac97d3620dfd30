using System.Text;
using PlayFab;
using PlayFab.ClientModels;
using UniRx;

namespace CALDEZO {
  public static class PlayFabExt {
    /// <summary>
    /// Message, then ": " and every detail string joined by ", "; e.g. "Invalid input: Name too
    /// short, Email missing".
    /// </summary>
    public static string GetFormattedError(this PlayFabError playFabError) {
      var builder = new StringBuilder(playFabError.ErrorMessage);
      if(playFabError.ErrorDetails != null) {
        // append extra error details
        int i = 0;
        string delim = ", ";

        builder.Append(": ");
        foreach(var item in playFabError.ErrorDetails)
          foreach(var err in item.Value) {
            if(i > 0) builder.Append(delim);
            builder.Append(err);
            ++i;
          }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Formatted message followed by the error code, message and HTTP fields, one per line.
    /// </summary>
    public static string GetDetailedError(this PlayFabError playFabError) {
      var builder = new StringBuilder(playFabError.GetFormattedError());
      builder
        .AppendLine()
        .Append("Error: " + playFabError.Error)
        .AppendLine()
        .Append("Message: " + playFabError.ErrorMessage)
        .AppendLine()
        .Append("HttpCode: " + playFabError.HttpCode)
        .AppendLine()
        .Append("HttpStatus: " + playFabError.HttpStatus);

      return builder.ToString();
    }
  }
}
