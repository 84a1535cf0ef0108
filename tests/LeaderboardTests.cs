/*
 * These tests cover SteamPlatform's leaderboard calls against Steam. Steam answers only when a
 * frame runs, so each step is followed by Game.Frames. Every test starts a fresh run with
 * Game.Start. The boards take four frames to be found, and a score counts only once they are.
 */
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using Xunit;

public class LeaderboardTests {
  /// <summary>
  /// Four frames are enough to find the boards. The assert makes the calling test fail here if that
  /// changes, instead of failing later at a score check that would be harder to read.
  /// </summary>
  static SteamPlatform StartAndFindBoards() {
    SteamPlatform platform = Game.Start();
    Game.Frames(4);
    Assert.True(platform.LeaderboardsFound);
    return platform;
  }

  /// <summary>
  /// The download callback fires only during a frame, so one frame is run before the list captured
  /// by the lambda is returned. If the callback did not fire in that frame, the result is still
  /// null.
  /// </summary>
  static List<LeaderboardEntry_t> Download(SteamPlatform platform, LeaderboardID board, int start, int end, bool isFull) {
    List<LeaderboardEntry_t> entries = null;
    platform.DownloadLeaderboardEntries(board, start, end, isFull, list => entries = list);
    Game.Frames(1);
    return entries;
  }

  [Fact]
  public void AScoreReportedBeforeTheBoardsAreFoundIsDropped() {
    SteamPlatform platform = Game.Start();
    Game.Frames(1);
    Assert.False(platform.LeaderboardsFound);
    // One frame in, the boards are not found yet. This report is dropped rather than queued: four
    // more frames go by and the board is still empty.
    platform.ReportScore(LeaderboardID.HighScore, 10, null);
    Game.Frames(4);
    Assert.Empty(Download(platform, LeaderboardID.HighScore, 1, 10, true));
  }

  [Fact]
  public void KeepBestKeepsTheHigherScoreAndForceUpdateReplacesItOnTheBoardNamed() {
    SteamPlatform platform = StartAndFindBoards();
    var uploads = new List<(LeaderboardID id, LeaderboardScoreUploaded_t result)>();
    platform.SetLeaderboardUploadedCallback((id, result) => uploads.Add((id, result)));

    platform.ReportScore(LeaderboardID.BestTime, 50, new[] { 5 });
    // With the default keep-best rule, 40 does not replace 50. An upload result still arrives for
    // it, with m_bScoreChanged set to 0.
    platform.ReportScore(LeaderboardID.BestTime, 40, null);
    Game.Frames(1);
    Assert.Equal(50, Download(platform, LeaderboardID.BestTime, 1, 1, true).Single().m_nScore);
    // The first upload is the 50 report. Reading its entry straight from Steam shows that the
    // detail 5 passed with it is stored as the first of the three details.
    Assert.Equal(new[] { 5, 187, 204 }, SteamDetails(uploads[0].result.m_hSteamLeaderboard));
    // The extra true argument forces the update, so the lower 40 overwrites 50.
    platform.ReportScore(LeaderboardID.BestTime, 40, null, true);
    Game.Frames(1);
    Assert.Equal(40, Download(platform, LeaderboardID.BestTime, 1, 1, true).Single().m_nScore);

    Assert.Equal(new[] { LeaderboardID.BestTime, LeaderboardID.BestTime, LeaderboardID.BestTime }, uploads.Select(u => u.id));
    // There are three uploads: 50 changed the score, 40 kept best left it unchanged, and the
    // forced 40 changed it.
    Assert.Equal(new byte[] { 1, 0, 1 }, uploads.Select(u => u.result.m_bScoreChanged));
    // Writes to BestTime do not touch the HighScore board.
    Assert.Empty(Download(platform, LeaderboardID.HighScore, 1, 10, true));
  }

  // The details Steam keeps for the user's entry, which SteamAchievementsStats reads but does not hand on.
  static int[] SteamDetails(SteamLeaderboard_t board) {
    var downloads = new List<LeaderboardScoresDownloaded_t>();
    // This goes around SteamPlatform and asks SteamUserStats itself for global ranks 1 to 1, using
    // the board handle from the upload result. It then reads the first entry with room for three
    // details.
    CallResult<LeaderboardScoresDownloaded_t>.Create((result, ioFailure, call) => downloads.Add(result))
      .Set(SteamUserStats.DownloadLeaderboardEntries(board, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 1));
    Game.Frames(1);
    var details = new int[3];
    LeaderboardEntry_t entry;
    SteamUserStats.GetDownloadedLeaderboardEntry(downloads.Single().m_hSteamLeaderboardEntries, 0, out entry, details, 3);
    return details;
  }

  [Fact]
  public void EntriesComeBackAroundTheUserOrByAbsoluteRankAndEmptyOnAnIOFailure() {
    SteamPlatform platform = StartAndFindBoards();
    platform.ReportScore(LeaderboardID.HighScore, 70, null);
    Game.Frames(1);

    // Asking for 0 to 0 with isFull false means entries around the user, which returns the user's
    // own entry at rank 1.
    LeaderboardEntry_t entry = Download(platform, LeaderboardID.HighScore, 0, 0, false).Single();
    Assert.Equal((1, 70), (entry.m_nGlobalRank, entry.m_nScore));
    // With isFull true, 0 to 0 is an absolute rank range with nobody in it, so the result is
    // empty.
    Assert.Empty(Download(platform, LeaderboardID.HighScore, 0, 0, true));
    entry = Download(platform, LeaderboardID.HighScore, 1, 1, true).Single();
    Assert.Equal((1, 70), (entry.m_nGlobalRank, entry.m_nScore));

    // Offline makes the download fail. The callback still fires, with an empty list rather than
    // null.
    SteamAPI.Offline = true;
    Assert.Empty(Download(platform, LeaderboardID.HighScore, 1, 1, true));
  }
}
