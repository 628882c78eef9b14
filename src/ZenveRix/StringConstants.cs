namespace ZenveRix {
  /// <summary>
  /// The add-in's names, beside the overlay and pane labels it inherits.
  /// </summary>
  internal class StringConstants : global::StringConstants {
    public static string APPLICATION_NAME = "Fish Eye";

    public static string SHOTPOINT_NAME_PREFIX = "Shotpoint";

    public static string TRANSACTION_SHOTPOINT_CREATION = "Create shot point";

    public static string TRANSACTION_SHOTPOINT_DELETE = "Delete shot points";

    public static string TRANSACTION_SHOTPOINT_SHOW = "Show shot points";

    public static string TRANSACTION_SHOTPOINT_HIDE = "Hide shot points";
  }
}
