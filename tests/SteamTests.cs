/*
 * These tests cover achievements, stats and the overlay through SteamPlatform. Results are checked
 * either by reading SteamUserStats directly or by Steam callbacks, which arrive when a frame runs.
 * An achievement's Steam name is "NEW_ACHIEVEMENT_1_" followed by its enum value, so Achievement1
 * becomes "NEW_ACHIEVEMENT_1_1".
 */
using System.Collections.Generic;
using Steamworks;
using Xunit;

public class AchievementTests {
  static bool Achieved(AchievementID id) {
    bool achieved;
    SteamUserStats.GetAchievement("NEW_ACHIEVEMENT_1_" + (int)id, out achieved);
    return achieved;
  }

  [Fact]
  public void AchievementsAreUnlockedResetAndProgressedInSteam() {
    SteamPlatform platform = Game.Start();
    var stored = new List<UserAchievementStored_t>();
    Callback<UserAchievementStored_t>.Create(stored.Add);

    platform.UnlockAchievement(AchievementID.Achievement1);
    // Count is not an achievement. Unlocking it sets nothing in Steam, and only two stored
    // callbacks arrive.
    platform.UnlockAchievement(AchievementID.Count);
    platform.ProgressAchievement(AchievementID.Achievement2, 3, 10);
    Game.Frames(1);
    Assert.True(Achieved(AchievementID.Achievement1));
    Assert.False(Achieved(AchievementID.Count));
    // An unlock is stored with a max progress of 0. Progress of 3 out of 10 is stored with a
    // current of 3 and a max of 10.
    Assert.Equal(new[] { ("NEW_ACHIEVEMENT_1_1", 0u), ("NEW_ACHIEVEMENT_1_2", 10u) },
      stored.ConvertAll(s => (s.m_rgchAchievementName, s.m_nMaxProgress)));
    Assert.Equal(3u, stored[1].m_nCurProgress);

    // Reset and unlock show up in Steam immediately, without waiting for a frame.
    platform.ResetAchievement(AchievementID.Achievement1);
    Assert.False(Achieved(AchievementID.Achievement1));
    platform.UnlockAchievement(AchievementID.Achievement1);
    Assert.True(Achieved(AchievementID.Achievement1));
  }

  [Fact]
  public void AnUnlockIsNotSentTwiceUntilArrivingStatsSayItIsGone() {
    SteamPlatform platform = Game.Start();
    platform.UnlockAchievement(AchievementID.Achievement0);
    // The achievement is cleared in Steam directly. The platform still remembers unlocking it, so
    // it skips the second unlock. Only after RequestCurrentStats is answered on a frame, showing
    // the achievement cleared, does a new unlock reach Steam.
    SteamUserStats.ClearAchievement("NEW_ACHIEVEMENT_1_0");

    platform.UnlockAchievement(AchievementID.Achievement0);
    Assert.False(Achieved(AchievementID.Achievement0));
    platform.RequestCurrentStats();
    Game.Frames(1);
    platform.UnlockAchievement(AchievementID.Achievement0);
    Assert.True(Achieved(AchievementID.Achievement0));
  }
}

public class StatTests {
  [Fact]
  public void StatsAreSentAtOnceOrWhenStoredAndGlobalTotalsComeBack() {
    SteamPlatform platform = Game.Start();
    var answers = new List<bool>();
    platform.SetStatsInt(StatisticID.GamesPlayed, 3);
    // SetStatsInt stores the stat straight away. SetStatsFloat with false only sets it, so
    // PlayTime's global total stays 0 until StoreStats is called.
    platform.SetStatsFloat(StatisticID.PlayTime, 1.5f, false);
    platform.RequestGlobalStats(answers.Add);
    Game.Frames(1);
    // Global totals are readable after the request is answered on the next frame. Both requests
    // answer true.
    Assert.Equal(3, platform.GetIntGloblStat(StatisticID.GamesPlayed));
    Assert.Equal(0, platform.GetFloatGloblStat(StatisticID.PlayTime));

    platform.StoreStats();
    platform.RequestGlobalStats(answers.Add);
    Game.Frames(1);
    Assert.Equal(1.5, platform.GetFloatGloblStat(StatisticID.PlayTime));
    Assert.Equal(new[] { true, true }, answers);
  }

  [Fact]
  public void UserStatsAreReadBackFromSteamWhenTheyArrive() {
    SteamPlatform platform = Game.Start();
    // A float written to the integer stat GamesPlayed comes back from Steam as 2.
    platform.SetStatsFloat(StatisticID.GamesPlayed, 2.5f);
    int games;
    SteamUserStats.GetStat("GamesPlayed", out games);
    Assert.Equal(2, games);

    SteamUserStats.SetStat("GamesPlayed", 8);
    SteamUserStats.SetStat("PlayTime", 4.5f);
    // Values set directly in Steam reach the platform's user-stat getters only after
    // RequestCurrentStats has been answered on a frame.
    platform.RequestCurrentStats();
    Game.Frames(1);
    Assert.Equal(8, platform.GetIntUserStat(StatisticID.GamesPlayed));
    Assert.Equal(4.5f, platform.GetFloatUserStat(StatisticID.PlayTime));
  }

  [Fact]
  public void GlobalStatsAnswerFalseAtOnceWhenSteamStartsNoRequest() {
    SteamPlatform platform = Game.Start();
    var answers = new List<bool>();
    SteamAPI.Shutdown();
    // With Steam shut down, no request starts. The callback answers false right away, without
    // waiting for a frame.
    platform.RequestGlobalStats(answers.Add);
    Assert.Equal(new[] { false }, answers);
  }
}

public class OverlayTests {
  [Fact]
  public void TheOverlayIsActiveOnceSteamOpensItForAchievementsOrAPage() {
    SteamPlatform platform = Game.Start();
    Game.Frames(1);
    Assert.False(platform.IsOverlayActive());
    platform.ShowAchievements();
    Game.Frames(1);
    // The overlay becomes active on the frame after ShowAchievements. Likewise, on a fresh run it
    // becomes active on the frame after OpenURL.
    Assert.True(platform.IsOverlayActive());

    platform = Game.Start();
    platform.OpenURL("https://example.com/");
    Game.Frames(1);
    Assert.True(platform.IsOverlayActive());
  }
}
