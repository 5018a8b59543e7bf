using System.Runtime.InteropServices;

namespace DTO.Constants
{
  /// <summary>
  /// The choices of the EmbeddedSource filter's Download Mode property, as stored in the database.
  /// </summary>
  [ComVisible(false)]
  public static class DownloadModeConstants
  {
    public const string Simple = "simple";
    public const string Parameter = "parameter";
    public const string RestApi = "restapi";
    public const string RestApiJson = "restapijson";
  }
}
