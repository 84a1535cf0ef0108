/*
 * Wraps the Steamworks user-stats API for one app: it keeps local lists of achievements, local
 * statistics and global statistics indexed by the AchievementID and StatisticID enums, and an
 * array of leaderboard handles indexed by LeaderboardID. The constructor fills these lists and
 * registers the Steam handlers only when SteamManager is initialized, and the other members rely
 * on that having happened. Request methods start an asynchronous Steam call, and the matching On
 * handler either refreshes the cached values or passes the result to a delegate the caller
 * supplied. Leaderboards are looked up one at a time in enum order, and ReportScore does nothing
 * until every lookup has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;

using UnityEngine;

public class SteamAchievementsStats {
    private CGameID m_GameID;
    private bool m_bRequestedStats;
    private bool m_bStatsValid;
    private bool m_bStoreStats;
    /// <summary>
    /// Callback fields receive broadcast Steam events; CallResult fields receive only the answer to
    /// the call handle last passed to their Set.
    /// </summary>
    protected Steamworks.Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Steamworks.CallResult<GlobalStatsReceived_t> m_GlobalStatsReceived;
    protected Steamworks.Callback<UserStatsStored_t> m_UserStatsStored;
    protected Steamworks.Callback<UserAchievementStored_t> m_UserAchievementStored;
    protected Steamworks.CallResult<LeaderboardFindResult_t> m_LeaderboardFindResult;
    protected Steamworks.CallResult<LeaderboardScoresDownloaded_t> m_LeaderboardScoresDownloaded;
    /// <summary>
    /// Empty until FindLeaderboards sizes it to the LeaderboardID count, so ReportScore's range
    /// check rejects every id before then.
    /// </summary>
    protected SteamLeaderboard_t[] leaderboards = new SteamLeaderboard_t[0];
    protected SteamPlatform steamPlatform;
	
    /// <summary>
    /// When Steam is not initialized, none of the lists or handlers are created, so the other
    /// members depend on construction after initialization.
    /// </summary>
    public SteamAchievementsStats(SteamPlatform platform) {
		steamPlatform = platform;
		if (SteamManager.Initialized) {
            InitAchievements();
            InitStats();
            CreateCallbacks();
        }
    }

	private void InitStats() {
		m_localStatistics = new List<Statistic_t>();
		m_globalStatistics = new List<Statistic_t>();
		// One entry per StatisticID in enum order, since every stat call indexes the lists by id.
		m_localStatistics.Add(new Statistic_t(Statistic_t.StatType.Int, StatisticID.GamesPlayed));
		m_localStatistics.Add(new Statistic_t(Statistic_t.StatType.Float, StatisticID.PlayTime));
		m_globalStatistics.Add(new Statistic_t(Statistic_t.StatType.GlobalInt, StatisticID.GamesPlayed));
		m_globalStatistics.Add(new Statistic_t(Statistic_t.StatType.GlobalFloat, StatisticID.PlayTime));
	}
	
	private void InitAchievements() {
		// One achievement fewer than the AchievementID names is registered, numbered from 0: five
		// names give ids 0 to 3, with API names NEW_ACHIEVEMENT_1_0 to NEW_ACHIEVEMENT_1_3.
		// Display name and description start empty and are filled in by OnUserStatsReceived.
		int count = Enum.GetNames(typeof(AchievementID)).Length-1;
        m_Achievements = new List<Achievement_t>();
		for(int i = 0; i < count; ++i) {
			m_Achievements.Add(new Achievement_t((AchievementID)i, String.Format("NEW_ACHIEVEMENT_1_{0}", i), string.Empty, string.Empty));
		}
	}

    private List<Achievement_t> m_Achievements;
    private List<Statistic_t> m_localStatistics;
    private List<Statistic_t> m_globalStatistics;

    public void UnlockAchievement(AchievementID achievementID) {
        int achievementIndex = (int)achievementID;
        // The list index is the enum value, so only values from 0 to Count - 1 refer to a
        // registered achievement.
        if (achievementIndex < 0 || achievementIndex >= m_Achievements.Count) {
            if (Debugger.Platform) Debug.LogWarning("Unlock achievement index out of range: " + achievementIndex);
            return;
        }
        Achievement_t achievement = m_Achievements[achievementIndex];

        // The cached flag stops a second SetAchievement or StoreStats for the same achievement. It
        // is set only when the Steam call succeeds, so a failed unlock can be tried again.
        if (achievement.m_bAchieved) return;

        bool success = SteamUserStats.SetAchievement(achievement.m_strAchievementID);
        if (success) {
            achievement.m_bAchieved = true;
            // SetAchievement changes the unlock only in Steam's local copy; StoreStats sends it to
            // the server.
            SteamUserStats.StoreStats();
        }
    }

	public void ResetAchievement(AchievementID achievementID){
		// The id must lie within m_Achievements. Clearing the cached flag lets a later
		// UnlockAchievement call Steam again; nothing here calls StoreStats.
		Achievement_t achievement = m_Achievements[(int)achievementID];
		achievement.m_bAchieved = false;
        SteamUserStats.ClearAchievement(achievement.m_strAchievementID);
	}

    public void ProgressAchievement(AchievementID achievementID, uint currProgress, uint maxProgress) {
        Achievement_t achievement = m_Achievements[(int)achievementID];
    
        // Only displays progress; it neither unlocks the achievement nor changes m_bAchieved.
        SteamUserStats.IndicateAchievementProgress(achievement.m_strAchievementID, currProgress, maxProgress);
    }

    private void CreateCallbacks() {
        // Each handler compares the incoming game id with this value and ignores results for any
        // other app.
        m_GameID = new CGameID(SteamUtils.GetAppID());
        m_UserStatsReceived = Steamworks.Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_GlobalStatsReceived = Steamworks.CallResult<GlobalStatsReceived_t>.Create(OnGlobalStatsReceived);
        m_UserStatsStored = Steamworks.Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        m_UserAchievementStored = Steamworks.Callback<UserAchievementStored_t>.Create(OnAchievementStored);
        m_LeaderboardFindResult = Steamworks.CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
        m_LeaderboardScoresDownloaded = Steamworks.CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded);
        
        m_bRequestedStats = false;
        m_bStatsValid = false;
    }

    private void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t result, bool bIOFailure, SteamAPICall_t apiCall) {
        if (Debugger.Platform) Debug.Log("OnLeaderboardScoreUploaded: " + bIOFailure);

        // Drops the pending entry for this call, releasing the list's reference to its CallResult
        // whether or not the upload failed.
        for (int i = 0; i < leaderboardUploadedCallbacksList.Count; ++i) {
            if (leaderboardUploadedCallbacksList[i].apiCall.m_SteamAPICall == apiCall.m_SteamAPICall) {
                leaderboardUploadedCallbacksList.RemoveAt(i);
                break;
            }
        }
        
        if (bIOFailure) {
            return;
        }

        if (Debugger.Platform) Debug.Log(string.Format("OnLeaderboardScoreUploaded {0}, {1}, {2}, {3}, {4}, {5}", result.m_bScoreChanged, result.m_bSuccess, result.m_hSteamLeaderboard, result.m_nGlobalRankNew, result.m_nGlobalRankPrevious, result.m_nScore));

        if (result.m_bSuccess != 0) {
            // The leaderboard handle is mapped back to its LeaderboardID by position in
            // leaderboards, the same order FindLeaderboards used.
            for (int i = 0; i < leaderboards.Length; ++i) {
                if (leaderboards[i].m_SteamLeaderboard == result.m_hSteamLeaderboard.m_SteamLeaderboard) {
                    if (Debugger.Platform) Debug.Log("Leaderboard found " + (LeaderboardID)i);

                    if (onLeaderboardUploadedCallback != null) {
                        onLeaderboardUploadedCallback((LeaderboardID)i, result);
                    }

                    break;
                }
            }
        }
    }

    Action<LeaderboardID, LeaderboardScoreUploaded_t> onLeaderboardUploadedCallback;

    public void SetLeaderboardUploadedCallback(Action<LeaderboardID, LeaderboardScoreUploaded_t> callback) {
        onLeaderboardUploadedCallback = callback;
    }

    bool leaderboardsFound;
    public bool LeaderboardFound {
        get { return leaderboardsFound; }
    }

    int leaderboardFindIndex;

    public void FindLeaderboards() {
        // Starting again replaces every handle found earlier with a fresh default slot.
        leaderboards = new SteamLeaderboard_t[Enum.GetNames(typeof(LeaderboardID)).Length];
        leaderboardFindIndex = 0;
        FindNextLeaderboard();
    }

    public void FindNextLeaderboard() {
        // Each board is looked up by its enum member's name, so the Steam leaderboard must carry
        // exactly that name.
        SteamAPICall_t call = SteamUserStats.FindLeaderboard(((LeaderboardID)leaderboardFindIndex).ToString());
        m_LeaderboardFindResult.Set(call);
    }

    public void OnLeaderboardFindResult(LeaderboardFindResult_t result, bool bIOFailure, SteamAPICall_t apiCall) {
        if (Debugger.Platform) Debug.Log("OnLeaderboardFindResult " + result.m_bLeaderboardFound + " bIOFailure: " + bIOFailure);
        if (result.m_bLeaderboardFound != 0) {
            // FindLeaderboards gave leaderboards one slot per LeaderboardID. A board Steam does not
            // find keeps the default handle.
            leaderboards[leaderboardFindIndex] = result.m_hSteamLeaderboard;
        }

        leaderboardFindIndex++;

        if (leaderboardFindIndex < leaderboards.Length) {
            // The next lookup is not started here but requested through the platform object by
            // method name after a 0.02 delay.
            steamPlatform.Invoke("FindNextLeaderboards", 0.02f);
        } else {
            if (Debugger.Platform) Debug.Log("All leaderboards found");
            // Set only after the last slot has been tried, which is what lets ReportScore proceed.
            leaderboardsFound = true;
        }
    }

    Action<bool> GlobalStatsReceivedDelegate;

    /// <summary>
    /// Only one delegate is held, so a second request before the first answer replaces the earlier
    /// caller.
    /// </summary>
    public void RequestGlobalStats(Action<bool> onStatsReceived = null) {
        GlobalStatsReceivedDelegate = onStatsReceived;
        SteamAPICall_t apiCall = SteamUserStats.RequestGlobalStats(-1);
        if (Debugger.Platform) Debug.Log("RequestGlobalStats: " + apiCall.m_SteamAPICall);
        m_GlobalStatsReceived.Set(apiCall);
        // A zero handle means Steam did not start the request; the caller is told false at once
        // and the field is cleared so the handler cannot also report.
        if (apiCall.m_SteamAPICall == 0) {
            GlobalStatsReceivedDelegate = null;
            if (onStatsReceived != null) {
                onStatsReceived(false);
            }
        }
    }

    /// <summary>
    /// The field is cleared before the callback runs, so each stored delegate fires at most once
    /// even when a handler reaches CallDelegate twice.
    /// </summary>
    public void CallDelegate(ref Action<bool> handler, bool status) {
        if (handler != null) {
            var callback = handler;
            handler = null;
            callback(status);
        }
    }

    private void OnGlobalStatsReceived(GlobalStatsReceived_t pCallback, bool bIOFailure, SteamAPICall_t apiCall) {
        if (Debugger.Platform) Debug.Log("OnGlobalStatsReceived: " + bIOFailure);

        if (!SteamManager.Initialized) return;

        if (bIOFailure) {
            if (Debugger.Platform) Debug.LogWarning("Stats receive failure");
            CallDelegate(ref GlobalStatsReceivedDelegate, false);
        }

        // Cached global values are refreshed only when the result is OK for this app; any other
        // result reports false.
        if (m_GameID.m_GameID == pCallback.m_nGameID) {
            if (pCallback.m_eResult == EResult.k_EResultOK) {
                if (Debugger.Platform) Debug.Log("Received glboal stats from Steam\n");
                foreach (var stat in m_globalStatistics) {
                    stat.GetStat();
                }
                CallDelegate(ref GlobalStatsReceivedDelegate, true);
            } else {
                CallDelegate(ref GlobalStatsReceivedDelegate, false);
            }
        }
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback) {
        if (!SteamManager.Initialized) return;

        // Local statistics, achievement flags and display texts are refreshed only on an OK result
        // for this app's id.
        if (m_GameID.m_GameID == pCallback.m_nGameID) {
            if (pCallback.m_eResult == EResult.k_EResultOK) {
                if (Debugger.Platform) Debug.Log("Received stats and achievements from Steam\n");
                m_bStatsValid = true;

                foreach (var stat in m_localStatistics) {
                    stat.GetStat();
                }

                foreach (var achievement in m_Achievements) {
                    // Achievement_t must be a class, since the out argument writes straight into
                    // the cached object's flag.
                    bool ret = SteamUserStats.GetAchievement(achievement.m_strAchievementID, out achievement.m_bAchieved);
                    if (ret) {
                        achievement.m_strName = SteamUserStats.GetAchievementDisplayAttribute(achievement.m_strAchievementID, "name");
                        achievement.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(achievement.m_strAchievementID, "desc");
                        SteamUserStats.GetAchievement(achievement.m_strAchievementID, out achievement.m_bAchieved);
                        if (Debugger.Platform) Debug.Log(achievement.m_strName + " " + achievement.m_strDescription + " , achieved " + achievement.m_bAchieved);
                    } else {
                        if (Debugger.Platform) Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + achievement.m_strAchievementID + "\nIs it registered in the Steam Partner site?");
                    }
                }
            } else {
                if (Debugger.Platform) Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnUserStatsStored(UserStatsStored_t pCallback) {
        if ((ulong)m_GameID == pCallback.m_nGameID) {
            if (pCallback.m_eResult == EResult.k_EResultOK) {
                if (Debugger.Platform) Debug.Log("StoreStats - success");
            } else if (pCallback.m_eResult == EResult.k_EResultInvalidParam) {
                if (Debugger.Platform) Debug.Log("StoreStats - some failed to validate");
                UserStatsReceived_t callback = new UserStatsReceived_t();
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            } else {
                if (Debugger.Platform) Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnAchievementStored(UserAchievementStored_t pCallback) {
        if ((ulong)m_GameID == pCallback.m_nGameID) {
            // A maximum progress of zero is taken as an unlock notice; anything else is a progress
            // notice.
            if (pCallback.m_nMaxProgress == 0) {
                if (Debugger.Platform) Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            } else {
                if (Debugger.Platform) Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }

    public void RequestUserStats() {
        // The answer arrives through the m_UserStatsReceived callback, which runs
        // OnUserStatsReceived.
        SteamUserStats.RequestUserStats(SteamUser.GetSteamID());
    }

    /// <summary>
    /// Pairs each upload's CallResult with its call handle so the list keeps the CallResult
    /// referenced until its answer is matched in OnLeaderboardScoreUploaded.
    /// </summary>
    internal class LeaderboardUploadedCallbackData {
        internal CallResult<LeaderboardScoreUploaded_t> result;
        internal SteamAPICall_t apiCall;
    }

    List<LeaderboardUploadedCallbackData> leaderboardUploadedCallbacksList = new List<LeaderboardUploadedCallbackData>();

    public void ReportScore(LeaderboardID id, int score, int[] data, ELeaderboardUploadScoreMethod uploadMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest) {
        if (!leaderboardsFound) return;

        int lid = (int)id;
        if (lid < 0 || lid >= leaderboards.Length) return;

        if (Debugger.Platform) Debug.Log(string.Format("Upload score  {0}  to leaderboard {1}", score, id));

        // Fixed default details; only the leading values are replaced by data.
        var details = new int[3] { 170, 187, 204 };

        if (data != null && data.Length > 0) {
            // Copies at most three values: data of length 1 replaces only the first default, and
            // data of length 5 fills all three and drops the rest.
            Array.Copy(data, details, Mathf.Min(details.Length, data.Length));
        }

        SteamAPICall_t call = SteamUserStats.UploadLeaderboardScore(leaderboards[lid], uploadMethod, score, details, details.Length);
        // Each upload gets its own CallResult, so several uploads can be waiting at once without
        // one Set replacing another.
        CallResult<LeaderboardScoreUploaded_t> results = Steamworks.CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
        leaderboardUploadedCallbacksList.Add(new LeaderboardUploadedCallbackData() { result = results, apiCall = call });
        results.Set(call);
    }

    /// <summary>
    /// Passing send as false lets a caller set several statistics and then send them in one
    /// StoreStats call.
    /// </summary>
    public void SetStatsInt(StatisticID statID, int value, bool send = true) {
        // The id indexes m_localStatistics directly, which works because InitStats added entries
        // in StatisticID order.
        m_localStatistics[(int)statID].SetStat(value);

        if (Debugger.Platform) Debug.Log("SetStatsInt: " + statID + " = " + value);

        if (send) {
            bool send_ret = SteamUserStats.StoreStats();
            if (Debugger.Platform) Debug.Log("StoreStats " + send_ret);
        }
    }

    public void SetStatsFloat(StatisticID statID, float value, bool send = true) {
        m_localStatistics[(int)statID].SetStat(value);

        if (Debugger.Platform) Debug.Log("SetStatsFloat: " + statID + " = " + value);

        if (send) {
            bool send_ret = SteamUserStats.StoreStats();
            if (Debugger.Platform) Debug.Log("StoreStats " + send_ret);
        }
    }
    
    /// <summary>
    /// Global values are read as long and double, matching the GlobalInt and GlobalFloat types they
    /// were created with.
    /// </summary>
    public long GetIntGlboalStat(StatisticID stat) {
        return m_globalStatistics[(int)stat].longValue;
    }

    public int GetIntLocalStat(StatisticID stat) {
        return m_localStatistics[(int)stat].intValue;
    }

    public double GetFloatGlboalStat(StatisticID stat) {
        return m_globalStatistics[(int)stat].doubleValue;
    }

    public float GetFloatLocalStat(StatisticID stat) {
        return m_localStatistics[(int)stat].floatValue;
    }

    public void RequestCurrentStats(Action<bool> onStatsReceived) {
        SteamUserStats.RequestCurrentStats();
    }

    /// <summary>
    /// Sends every pending local change at once, for example after calls to SetStatsInt with send
    /// set to false.
    /// </summary>
    public bool StoreStats() {
        return SteamUserStats.StoreStats();
    }


	/// <summary>
	/// Shared by both download methods, so a new download replaces the delegate of one still
	/// pending.
	/// </summary>
	protected Action<List<LeaderboardEntry_t> > leaderboardScoresDownloaded;
	
	public void DownloadLeaderboardEntries(LeaderboardID leaderboardID, int rangeStart, int rangeEnd, Action<List<LeaderboardEntry_t>> onLeaderboardDownloaded) {
		leaderboardScoresDownloaded = onLeaderboardDownloaded;
		// Around-user mode treats the range as relative to the user's own rank: -2 to 2 asks for
		// two entries above, the user, and two below.
		SteamAPICall_t handle = SteamUserStats.DownloadLeaderboardEntries(leaderboards[(int)leaderboardID], ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, rangeStart, rangeEnd);
		m_LeaderboardScoresDownloaded.Set(handle);
	}

    public void DownloadLeaderboardEntriesFull(LeaderboardID leaderboardID, int rangeStart, int rangeEnd, Action<List<LeaderboardEntry_t>> onLeaderboardDownloaded) {
        leaderboardScoresDownloaded = onLeaderboardDownloaded;
        // Global mode treats the range as absolute ranks: 1 to 10 asks for the top ten.
        SteamAPICall_t handle = SteamUserStats.DownloadLeaderboardEntries(leaderboards[(int)leaderboardID], ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, rangeStart, rangeEnd);
        m_LeaderboardScoresDownloaded.Set(handle);
    }

	void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure, SteamAPICall_t apiCall) {
		if (Debugger.Platform) Debug.Log("OnLeaderboardScoresDownloaded: " + bIOFailure);
		if (bIOFailure) {
			// An I/O failure still calls the handler once, with an empty list.
			CallLeaderboardDelegate(ref leaderboardScoresDownloaded, new List<LeaderboardEntry_t>());
			return;
		}
		List<LeaderboardEntry_t> resultList = new List<LeaderboardEntry_t>();
		for(int i = 0; i < pCallback.m_cEntryCount; ++i) {
			int[] details = new int[32];
			LeaderboardEntry_t entry = new LeaderboardEntry_t();
			// Entries Steam fails to return are skipped, so the list can hold fewer than
			// m_cEntryCount items.
			if (SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out entry, details, details.Length)) {
				resultList.Add(entry);
			} else {
				if (Debugger.Platform) Debug.LogWarning("Entry failed " + i);
			}
		}
		CallLeaderboardDelegate(ref leaderboardScoresDownloaded, resultList);
    }

	/// <summary>
	/// Like CallDelegate, clears the field before invoking so the download delegate fires at most
	/// once.
	/// </summary>
	public void CallLeaderboardDelegate(ref Action<List<LeaderboardEntry_t> > handler, List<LeaderboardEntry_t> list) {
		if (handler != null) {
			var callback = handler;
			handler = null;
			callback(list);
		}
    }

}
