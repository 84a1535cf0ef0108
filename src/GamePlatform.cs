/// <summary>
/// Names the game's platforms; SteamMac is the only member.
/// </summary>
public enum GamePlatform {
  SteamMac
}
