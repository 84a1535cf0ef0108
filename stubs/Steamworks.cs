// Stand-in for the Steam client and its Steamworks.NET binding (Steamworks): one signed-in user of one app.
// Stats, achievements and leaderboards live in memory from SteamAPI.Init to SteamAPI.Shutdown. The user's cloud
// files live in a folder on disk: STEAM_CLOUD_DIR, else steam-stand-in/cloud in the local application data folder.
// As in Steam, a call's result is queued when the call is made and delivered by SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultInvalidParam = 8 }
    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodNone, k_ELeaderboardUploadScoreMethodKeepBest, k_ELeaderboardUploadScoreMethodForceUpdate }
    public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobal, k_ELeaderboardDataRequestGlobalAroundUser }

    public struct AppId_t { public uint m_AppId; }
    public struct CSteamID { public ulong m_SteamID; }
    public struct SteamAPICall_t { public ulong m_SteamAPICall; }
    public struct SteamLeaderboard_t { public ulong m_SteamLeaderboard; }
    public struct SteamLeaderboardEntries_t { public ulong m_SteamLeaderboardEntries; }

    public struct CGameID
    {
        public ulong m_GameID;
        public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId; }
        public static explicit operator ulong(CGameID that) { return that.m_GameID; }
    }

    public struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; }
    public struct UserStatsStored_t { public ulong m_nGameID; public EResult m_eResult; }
    public struct GlobalStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; }
    public struct UserAchievementStored_t { public ulong m_nGameID; public string m_rgchAchievementName; public uint m_nCurProgress; public uint m_nMaxProgress; }
    public struct LeaderboardFindResult_t { public SteamLeaderboard_t m_hSteamLeaderboard; public byte m_bLeaderboardFound; }
    public struct LeaderboardScoreUploaded_t { public byte m_bSuccess; public SteamLeaderboard_t m_hSteamLeaderboard; public int m_nScore; public byte m_bScoreChanged; public int m_nGlobalRankNew; public int m_nGlobalRankPrevious; }
    public struct LeaderboardScoresDownloaded_t { public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries; public int m_cEntryCount; }
    public struct LeaderboardEntry_t { public CSteamID m_steamIDUser; public int m_nGlobalRank; public int m_nScore; public int m_cDetails; }
    public struct GameOverlayActivated_t { public byte m_bActive; }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        internal DispatchDelegate func;

        public static Callback<T> Create(DispatchDelegate func) {
            var callback = new Callback<T> { func = func };
            SteamAPI.handlers.Add(callback);
            return callback;
        }
    }

    public class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure, SteamAPICall_t hSteamAPICall);
        internal APIDispatchDelegate func;
        internal SteamAPICall_t call;

        public static CallResult<T> Create(APIDispatchDelegate func) {
            var callResult = new CallResult<T> { func = func };
            SteamAPI.handlers.Add(callResult);
            return callResult;
        }

        /// <summary>
        /// Only the call last set is delivered to this handler.
        /// </summary>
        public void Set(SteamAPICall_t hAPICall) { call = hAPICall; }
    }

    public static class SteamAPI
    {
        internal static readonly List<object> handlers = new List<object>();
        static readonly List<Action> queue = new List<Action>();
        static bool running;
        static ulong lastCall;

        /// <summary>
        /// While true, Steam has lost its servers: each call made meanwhile ends in an I/O failure.
        /// </summary>
        public static bool Offline;

        /// <summary>
        /// Always succeeds and wipes every stat, achievement and leaderboard, unlike Steam, whose
        /// Init fails when the client is not running and whose user data outlives the process.
        /// </summary>
        public static bool Init() {
            running = true;
            Offline = false;
            SteamUserStats.Reset();
            return true;
        }

        public static void Shutdown() {
            running = false;
            handlers.Clear();
            queue.Clear();
        }

        public static void RunCallbacks() {
            List<Action> ready = queue.ToList();
            queue.Clear();
            foreach (Action deliver in ready) deliver();
        }

        internal static void Post<T>(T callback) {
            queue.Add(() => {
                foreach (var handler in handlers.OfType<Callback<T>>().ToList()) handler.func(callback);
            });
        }

        /// <summary>
        /// Starts a call whose result is delivered to the CallResult set to it; no call starts while Steam is down.
        /// </summary>
        internal static SteamAPICall_t Call<T>(T result) {
            if (!running) return new SteamAPICall_t();
            var call = new SteamAPICall_t { m_SteamAPICall = ++lastCall };
            bool ioFailure = Offline;
            queue.Add(() => {
                foreach (var handler in handlers.OfType<CallResult<T>>().Where(h => h.call.m_SteamAPICall == call.m_SteamAPICall).ToList()) {
                    handler.call = new SteamAPICall_t();
                    handler.func(ioFailure ? default(T) : result, ioFailure, call);
                }
            });
            return call;
        }
    }

    public static class SteamUtils
    {
        /// <summary>
        /// A fixed app ID, where Steam returns the ID of the running app.
        /// </summary>
        public static AppId_t GetAppID() { return new AppId_t { m_AppId = 480 }; }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID { m_SteamID = 76561197960265729 }; }
    }

    public static class SteamUserStats
    {
        // What the user holds now, and what StoreStats last sent.
        static Dictionary<string, int> ints, storedInts;
        static Dictionary<string, float> floats, storedFloats;
        static HashSet<string> achieved, storedAchieved;
        // Board handle n is boardNames[n - 1]; the user's entry on each board; downloads[n - 1] is entries handle n.
        static List<string> boardNames;
        static Dictionary<ulong, (int score, int[] details)> entries;
        static List<(int score, int[] details)[]> downloads;

        internal static void Reset() {
            ints = new Dictionary<string, int>();
            storedInts = new Dictionary<string, int>();
            floats = new Dictionary<string, float>();
            storedFloats = new Dictionary<string, float>();
            achieved = new HashSet<string>();
            storedAchieved = new HashSet<string>();
            boardNames = new List<string>();
            entries = new Dictionary<ulong, (int, int[])>();
            downloads = new List<(int, int[])[]>();
        }

        static ulong GameID { get { return (ulong)new CGameID(SteamUtils.GetAppID()); } }

        /// <summary>
        /// Any name is accepted and added, unlike Steam, which returns false for a stat missing
        /// from the app's schema or of the other type.
        /// </summary>
        public static bool SetStat(string pchName, int nData) { ints[pchName] = nData; return true; }
        public static bool SetStat(string pchName, float fData) { floats[pchName] = fData; return true; }
        /// <summary>
        /// A stat not set since Init gives false and 0 here, where Steam gives the stored value
        /// once the user's stats have been received.
        /// </summary>
        public static bool GetStat(string pchName, out int pData) { return ints.TryGetValue(pchName, out pData); }
        public static bool GetStat(string pchName, out float pData) { return floats.TryGetValue(pchName, out pData); }

        public static bool StoreStats() {
            foreach (string name in achieved.Except(storedAchieved)) {
                SteamAPI.Post(new UserAchievementStored_t { m_nGameID = GameID, m_rgchAchievementName = name });
            }
            storedInts = new Dictionary<string, int>(ints);
            storedFloats = new Dictionary<string, float>(floats);
            storedAchieved = new HashSet<string>(achieved);
            SteamAPI.Post(new UserStatsStored_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool RequestCurrentStats() {
            SteamAPI.Post(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            return true;
        }

        /// <summary>
        /// The user argument is ignored and the current user's stats are reported as a callback,
        /// unlike Steam, which returns a call handle for that user's stats.
        /// </summary>
        public static void RequestUserStats(CSteamID steamIDUser) { RequestCurrentStats(); }

        public static SteamAPICall_t RequestGlobalStats(int nHistoryDays) {
            return SteamAPI.Call(new GlobalStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
        }

        // A global stat is the total of what the users stored; here the one user's stored value.
        public static bool GetGlobalStat(string pchStatName, out long pData) {
            int value;
            bool stored = storedInts.TryGetValue(pchStatName, out value);
            pData = value;
            return stored;
        }

        public static bool GetGlobalStat(string pchStatName, out double pData) {
            float value;
            bool stored = storedFloats.TryGetValue(pchStatName, out value);
            pData = value;
            return stored;
        }

        public static bool SetAchievement(string pchName) { achieved.Add(pchName); return true; }
        public static bool ClearAchievement(string pchName) { achieved.Remove(pchName); return true; }
        /// <summary>
        /// Answers true for any name, where Steam returns false for an achievement not in the app's
        /// schema.
        /// </summary>
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = achieved.Contains(pchName); return true; }

        // No achievement schema is set up here, and Steam answers "" for an attribute it lacks.
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey) { return string.Empty; }

        public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress) {
            SteamAPI.Post(new UserAchievementStored_t { m_nGameID = GameID, m_rgchAchievementName = pchName, m_nCurProgress = nCurProgress, m_nMaxProgress = nMaxProgress });
            return true;
        }

        /// <summary>
        /// Every name finds its board, the same name always the same handle.
        /// </summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName) {
            if (!boardNames.Contains(pchLeaderboardName)) boardNames.Add(pchLeaderboardName);
            var board = new SteamLeaderboard_t { m_SteamLeaderboard = (ulong)boardNames.IndexOf(pchLeaderboardName) + 1 };
            return SteamAPI.Call(new LeaderboardFindResult_t { m_hSteamLeaderboard = board, m_bLeaderboardFound = 1 });
        }

        /// <summary>
        /// The user's entry is a board's only one, so it holds rank 1 once it exists.
        /// </summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount) {
            var result = new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore };
            ulong board = hSteamLeaderboard.m_SteamLeaderboard;
            if (board >= 1 && board <= (ulong)boardNames.Count) {
                (int score, int[] details) old;
                bool had = entries.TryGetValue(board, out old);
                bool force = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate;
                // Any method but ForceUpdate keeps the higher score, where Steam keeps the better
                // one by the board's sort order, which may be the lower.
                if (!had || force || nScore > old.score) {
                    entries[board] = (nScore, pScoreDetails.Take(cScoreDetailsCount).ToArray());
                    result.m_bScoreChanged = 1;
                }
                result.m_bSuccess = 1;
                result.m_nGlobalRankPrevious = had ? 1 : 0;
                result.m_nGlobalRankNew = 1;
            }
            return SteamAPI.Call(result);
        }

        /// <summary>
        /// By absolute rank the range must take in rank 1, around the user it must take in offset 0.
        /// </summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd) {
            int userPlace = eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal ? 1 : 0;
            (int score, int[] details) entry;
            bool inRange = entries.TryGetValue(hSteamLeaderboard.m_SteamLeaderboard, out entry) && nRangeStart <= userPlace && userPlace <= nRangeEnd;
            downloads.Add(inRange ? new[] { entry } : new (int, int[])[0]);
            var handle = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = (ulong)downloads.Count };
            return SteamAPI.Call(new LeaderboardScoresDownloaded_t { m_hSteamLeaderboardEntries = handle, m_cEntryCount = downloads[downloads.Count - 1].Length });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax) {
            pLeaderboardEntry = new LeaderboardEntry_t();
            int download = (int)hSteamLeaderboardEntries.m_SteamLeaderboardEntries - 1;
            if (download < 0 || download >= downloads.Count || index < 0 || index >= downloads[download].Length) return false;
            var entry = downloads[download][index];
            pLeaderboardEntry = new LeaderboardEntry_t { m_steamIDUser = SteamUser.GetSteamID(), m_nGlobalRank = 1, m_nScore = entry.score, m_cDetails = entry.details.Length };
            Array.Copy(entry.details, pDetails, Math.Min(entry.details.Length, cDetailsMax));
            return true;
        }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlay(string pchDialog) { Open(pchDialog); }
        public static void ActivateGameOverlayToWebPage(string pchURL) { Open(pchURL); }

        /// <summary>
        /// Only prints, and never posts the m_bActive 0 callback that Steam sends when its overlay
        /// closes.
        /// </summary>
        static void Open(string what) {
            Console.WriteLine("Steam overlay opens: " + what);
            SteamAPI.Post(new GameOverlayActivated_t { m_bActive = 1 });
        }
    }

    public static class SteamRemoteStorage
    {
        static string PathOf(string pchFile) {
            string folder = Environment.GetEnvironmentVariable("STEAM_CLOUD_DIR")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "steam-stand-in", "cloud");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, pchFile);
        }

        public static bool FileExists(string pchFile) { return File.Exists(PathOf(pchFile)); }
        public static int GetFileSize(string pchFile) { return FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0; }

        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead) {
            if (!FileExists(pchFile)) return 0;
            byte[] data = File.ReadAllBytes(PathOf(pchFile));
            int read = Math.Min(data.Length, cubDataToRead);
            Array.Copy(data, pvData, read);
            return read;
        }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData) {
            // Always reports success, unlike Steam, which returns false when a file is too large
            // or the user's cloud quota is used up.
            File.WriteAllBytes(PathOf(pchFile), pvData.Take(cubData).ToArray());
            return true;
        }

        public static bool FileDelete(string pchFile) {
            if (!FileExists(pchFile)) return false;
            File.Delete(PathOf(pchFile));
            return true;
        }
    }
}
