/// <summary>
/// Each member's name is the name of its Steam leaderboard.
/// </summary>
public enum LeaderboardID {
  HighScore,
  BestTime
}
