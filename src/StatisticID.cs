/// <summary>
/// Each member's name is the name of its Steam stat; SteamAchievementsStats.InitStats gives each its kind.
/// </summary>
public enum StatisticID {
  GamesPlayed,
  PlayTime
}
