/// <summary>
/// Every member has an empty body, so calling it has no effect.
/// </summary>
public class LocalNotification {
  public static void Register() {
  }

  public static void ClearAll() {
  }

  /// <summary>
  /// Clear this instance.
  /// </summary>
  public static void Clear() {
  }

  /// <summary>
  /// Cancel this instance.
  /// </summary>
  public static void Cancel() {
  }

  /// <summary>
  /// Notify the specified unixtime, title and body.
  /// </summary>
  /// <param name="unixtime">Unixtime.</param>
  /// <param name="title">Title.</param>
  /// <param name="body">Body.</param>
  public static void Notify(int unixtime, string title, string body) {
  }

  /// <summary>
  /// Clears the badges.
  /// </summary>
  public static void ClearBadges() {
  }
}
