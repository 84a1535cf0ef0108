/*
 * Implements the platform interface on top of Steamworks. Initialize creates the
 * achievements/stats, cloud and utility helpers only when SteamManager reports Steam ready,
 * requests stats and leaderboards, then loads the saved preferences. Most other members forward to
 * those helpers or open the Steam overlay. File calls go to the cloud helper, which is how
 * MyPlayerPrefs reaches its save slot through Platform.Current, and quitting the application saves
 * the preferences.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class SteamPlatform : MonoBehaviour, IPlatform {
  private CGameID m_GameID;

  #region Variables
   SteamAchievementsStats steamAchievementsStats;
  public SteamAchievementsStats AchievementsStats { get { return steamAchievementsStats;}}
  SteamCloud steamCloud;
  public SteamCloud Cloud { get { return steamCloud; } }
  SteamUtilities steamUtilities;
  public SteamUtilities Utilities { get { return steamUtilities; } }
  #endregion

  #region IPlatform
  // Global references
  PlatformStatus _status;

  /// <summary>
  /// If SteamManager is not initialized, nothing is created and _status keeps its default value.
  /// initComplete, when given, is told at the end whether the platform was initialized.
  /// </summary>
  public void Initialize (Action<bool> initComplete = null) {
    // The forwarding methods below need these helpers, which exist only once this branch has run.
    if( SteamManager.Initialized ) {
      if( Debugger.Platform ) Debug.Log("SteamPlatform.Initialize()");

      steamAchievementsStats = new SteamAchievementsStats(this);
      steamCloud = new SteamCloud();
      steamUtilities = new SteamUtilities();


      steamAchievementsStats.RequestUserStats();
      steamAchievementsStats.RequestGlobalStats();
      steamAchievementsStats.FindLeaderboards();

      // Expose
      _status = PlatformStatus.Initalized;

     // Preferences load only after steamCloud exists, because MyPlayerPrefs checks and reads its
     // slot through Platform.Current's file methods, which on a SteamPlatform forward to
     // steamCloud.
     MyPlayerPrefs.Initialize();
    }
    if( initComplete != null ) initComplete( _status == PlatformStatus.Initalized );
  }
  void OnApplicationQuit () {
    // Quitting runs Shutdown, which writes the current preferences to the save slot.
    Shutdown();
  }

  public void Shutdown () {
    MyPlayerPrefs.Save();
  }

  /// <summary>
  /// Reports SteamMac as the platform, so IsPlatform is true only for that value.
  /// </summary>
  public GamePlatform GamePlatform { get { return GamePlatform.SteamMac; } }
  public bool IsPlatform (GamePlatform platform) { return GamePlatform == platform; }
  public PlatformStatus Status { get { return _status; } }

  /// <summary>
  /// Authentication does nothing here: authComplete is never called and both status properties
  /// return false.
  /// </summary>
  public void Authenticate (Action<bool> authComplete = null) {
  }
  public bool AuthenticationInProgress { get { return false; } }
  public bool Authenticated { get { return false; } }
  public void SignOut () {
  }



  //---- Access Methods ----
  public void UnlockAchievement (AchievementID achievementID) {
    steamAchievementsStats.UnlockAchievement( achievementID );
    // Each unlock is followed by StoreStats, while ResetAchievement and ProgressAchievement
    // forward without storing.
    steamAchievementsStats.StoreStats();
  }
  public  void ResetAchievement(AchievementID achievementID) {
    steamAchievementsStats.ResetAchievement( achievementID );
  }
  public void ProgressAchievement (AchievementID achievementID, uint currProgress, uint maxProgress) {
    steamAchievementsStats.ProgressAchievement(achievementID, currProgress, maxProgress);
  }
  public void ShowAchievements () {
    SteamFriends.ActivateGameOverlay("Achievements");
  }

  //--------

  public void ReportScore(LeaderboardID leaderboard, int score,int[] data, bool forceUpdate = false) {
    // forceUpdate selects Steam's force-update upload, which replaces the stored score; otherwise
    // keep-best keeps the leaderboard's better score.
    if (forceUpdate) {
      steamAchievementsStats.ReportScore(leaderboard, score, data, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate);
    } else {
      steamAchievementsStats.ReportScore(leaderboard, score, data, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest);
    }
  }

  public void ShowLeaderboards() {
    SteamFriends.ActivateGameOverlay("Achievements");
  }
  //---- File Methods ----

  public bool IsFileExists (string filePath) {
    // Each file method forwards to steamCloud, so these need Initialize to have run with Steam
    // ready.
    return steamCloud.IsFileExists( filePath );
  }
  public bool ReadFile (string filePath, out byte[] data) {
    return steamCloud.ReadFile( filePath, out data );
  }
  public bool WriteFile (string filePath, byte[] data) {
    return steamCloud.WriteFile( filePath, data );
  }
  public void DeleteFile (string filePath) {
    steamCloud.DeleteFile( filePath );
  }
  public void MoveFile (string srcFilePath, string dstFilePath) {
    steamCloud.MoveFile( srcFilePath, dstFilePath );
  }
  public void CopyFile (string srcFilePath, string dstFilePath) {
    steamCloud.CopyFile( srcFilePath, dstFilePath );
  }
  //---- Steam Specific Methods ----

  public void RequestCurrentStats(System.Action<bool> onStatsReceived =null) {
    steamAchievementsStats.RequestCurrentStats(onStatsReceived);
  }
  public void RequestGlobalStats(System.Action<bool> onStatsReceived = null) {
    steamAchievementsStats.RequestGlobalStats(onStatsReceived);
  }
  public int GetIntUserStat(StatisticID stat) {
    return steamAchievementsStats.GetIntLocalStat(stat);
  }

  public long GetIntGloblStat(StatisticID stat) {
    return steamAchievementsStats.GetIntGlboalStat(stat);
    
  }
  public float GetFloatUserStat(StatisticID stat) {
    return steamAchievementsStats.GetFloatLocalStat( stat );
    
  }

  public double GetFloatGloblStat (StatisticID stat) {
    return steamAchievementsStats.GetFloatGlboalStat(stat);
  }

  public void SetStatsFloat(StatisticID statID, float value, bool send = true) {
    steamAchievementsStats.SetStatsFloat(statID, value,send);
  }
   public void SetStatsInt(StatisticID statID, int value, bool send = true) {
    steamAchievementsStats.SetStatsInt(statID, value, send);
  }
  public  bool StoreStats() {
    return steamAchievementsStats.StoreStats();
  }

  //--------
  public void DownloadLeaderboardEntries (LeaderboardID leaderboardID, int rangeStart, int rangeEnd, bool isFull, System.Action<List<LeaderboardEntry_t>> onLeaderboardDownloaded= null)
    {
    // isFull chooses DownloadLeaderboardEntriesFull over DownloadLeaderboardEntries; both get the
    // same range and callback.
    if(isFull) {
      steamAchievementsStats.DownloadLeaderboardEntriesFull( leaderboardID, rangeStart, rangeEnd, onLeaderboardDownloaded );
    } else {
      steamAchievementsStats.DownloadLeaderboardEntries( leaderboardID, rangeStart, rangeEnd, onLeaderboardDownloaded );
    }
  }

  // SteamAchievementsStats invokes this by name to look up the next leaderboard a few frames on.
  void FindNextLeaderboards() {
    steamAchievementsStats.FindNextLeaderboard();
  }

  public bool LeaderboardsFound { get { return steamAchievementsStats.LeaderboardFound; } }

  public void SetLeaderboardUploadedCallback (System.Action<LeaderboardID, LeaderboardScoreUploaded_t> callback) {
    steamAchievementsStats.SetLeaderboardUploadedCallback(callback);
  }

  public bool IsOverlayActive() {
    return steamUtilities.IsOverlayActive;
  }

  /// <summary>
  /// GetVersion and GetLanguage return a fixed 0 regardless of Steam state.
  /// </summary>
  public int GetVersion {
    get { return 0; }
  }
  
  public int GetLanguage {
    get { return 0; }
  }

  public void OpenURL(string url)
  {
    // Opens the page in the Steam overlay's browser rather than the system browser.
    SteamFriends.ActivateGameOverlayToWebPage(url);
  }
}
#endregion
