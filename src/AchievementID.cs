/// <summary>
/// Achievement i is the Steam achievement "NEW_ACHIEVEMENT_1_i". The last member counts none and is left out.
/// </summary>
public enum AchievementID {
  Achievement0,
  Achievement1,
  Achievement2,
  Count
}
