/// <summary>
/// Whether the platform layer has been started: NotInitialized or Initalized.
/// </summary>
public enum PlatformStatus {
  NotInitialized,
  Initalized
}
