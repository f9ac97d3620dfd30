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

    /// <summary>
    /// The enum member name the generators give a PlayFab id: one that does not start like an
    /// identifier takes a leading "_", e.g. "03454_boatskin01" becomes "_03454_boatskin01".
    /// </summary>
    public static string ToEnumName(this string playFabId) {
      return char.IsLetter(playFabId[0]) || playFabId[0] == '_' ? playFabId : "_" + playFabId;
    }

    /// <summary>
    /// The PlayFab id of a generated enum member: its name without the "_" that ToEnumName added.
    /// </summary>
    public static string ToPlayFabId(this System.Enum member) {
      var name = member.ToString();
      return name.Length > 1 && name[0] == '_' && !char.IsLetter(name[1]) && name[1] != '_' ? name.Substring(1) : name;
    }
  }
}
