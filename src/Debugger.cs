/// <summary>
/// Log switches: Platform turns on the platform layer's logs.
/// </summary>
public static class Debugger {
  public static bool Platform = true;
}
