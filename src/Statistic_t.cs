/*
 * Holds one Steam stat: its name, its kind and one cached value per kind. Sets and reads go on to
 * SteamUserStats. Only Int and Float stats can be set: each setter first stores the value in the
 * field of the stat's kind, converting it as needed, then returns Steam's answer, while global
 * kinds log a warning and return false. GetStat reads into the field that matches the kind
 * (intValue, floatValue, longValue for GlobalInt, doubleValue for GlobalFloat), zeroes it on
 * failure and logs either way while Debugger.Platform is on.
 */
using UnityEngine;

public class Statistic_t
{
    public enum StatType
    {
        Int,
        Float,
        GlobalInt,
        GlobalFloat
    }
        
    public StatisticID id;
    public StatType statType;
    public string statName;

    public float floatValue;
    public double doubleValue;
    public int intValue;
    public long longValue;

    /// <summary>
    /// The Steam name defaults to the enum member's name, so StatisticID.PlayTime looks up the stat
    /// "PlayTime".
    /// </summary>
    public Statistic_t(StatType statType, StatisticID statID)
        : this(statType, statID, statID.ToString())
    {
    }

    public Statistic_t(StatType statType, StatisticID statID, string name)
    {
        id = statID;
        statName = name;
        this.statType = statType;
        floatValue = 0;
        doubleValue = 0.0;
        intValue = 0;
        longValue = 0;
    }   

    public bool SetStat(int value)
    {
        switch (statType) {
            case StatType.Int:
                intValue = value;
                // Steam holds the new value only in memory until SteamUserStats.StoreStats is
                // called.
                return Steamworks.SteamUserStats.SetStat(statName, intValue);
            case StatType.Float:
                // An int set on a Float stat is widened, e.g. 3 becomes 3.0f.
                floatValue = value; 
                return Steamworks.SteamUserStats.SetStat(statName, floatValue);
            default:
                Debug.LogWarning("Trying to set global statistic " + id);
                return false;
        }
    }

    public bool SetStat(float value)
    {
        switch (statType) {
            case StatType.Int:
                // A float set on an Int stat is rounded half to even: 2.5 gives 2 and 3.5 gives 4.
                intValue = Mathf.RoundToInt(value);
                return Steamworks.SteamUserStats.SetStat(statName, intValue);
            case StatType.Float:
                floatValue = value;
                return Steamworks.SteamUserStats.SetStat(statName, floatValue);
            default:
                Debug.LogWarning("Trying to set global statistic " + id);
                return false;
        }
    }

    public bool GetStat()
    {
        bool success = false;

        switch (statType) {
            case StatType.Int:
                // The out argument writes straight into the field, which is then forced to 0 on
                // failure so that no stale value is kept.
                success = Steamworks.SteamUserStats.GetStat(statName, out intValue);
                if (!success) {
                    intValue = 0;
                    if (Debugger.Platform)
                    {
                        Debug.Log(string.Format("Stat receive failed: {0}", id));
                    }
                }
                else
                {
                    if (Debugger.Platform)
                    {
                        Debug.Log(string.Format("Stat received: {0}, value {1}", id, intValue));
                    }
                }
                return success;
            case StatType.Float:
                success = Steamworks.SteamUserStats.GetStat(statName, out floatValue);
                if (!success) {
                    floatValue = 0.0f;
                    if (Debugger.Platform)
                    {
                        Debug.Log(string.Format("Stat receive failed: {0}", id));
                    }
                }
                else
                {
                    if (Debugger.Platform)
                    {
                        Debug.Log(string.Format("Stat received: {0}, value {1}", id, floatValue));
                    }
                }
                return success;
            // Global kinds are read as 64-bit values into fields of their own, leaving intValue
            // and floatValue untouched; Steam answers them only after RequestGlobalStats has
            // completed.
            case StatType.GlobalInt:
                success = Steamworks.SteamUserStats.GetGlobalStat(statName, out longValue);
                if (!success) {
                    longValue = 0;
                    if (Debugger.Platform)
                    {
                        Debug.Log(string.Format("Global stat receive failed: {0}", id));
                    }
                }
                else
                {
                    if (Debugger.Platform)
                    {
                        Debug.Log(string.Format("Global stat received: {0}, value {1}", id, longValue));
                    }
                }
                return success;
            case StatType.GlobalFloat:
                success = Steamworks.SteamUserStats.GetGlobalStat(statName, out doubleValue);
                if (!success) {
                    doubleValue = 0.0;
                    if (Debugger.Platform)
                    {
                        Debug.Log(string.Format("Global stat receive failed: {0}", id));
                    }
                }
                else
                {
                    if (Debugger.Platform)
                    {
                        Debug.Log(string.Format("Global stat received: {0}, value {1}", id, doubleValue));
                    }
                }
                return success;
        }

        // Reached only for a statType outside the four kinds, giving false.
        return success;
    }
}
