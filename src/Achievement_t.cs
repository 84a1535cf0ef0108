/// <summary>
/// Holds one achievement entry; m_bAchieved always starts false and is set elsewhere.
/// </summary>
public class Achievement_t
{
    public AchievementID m_eId;			                // The id to use when calling the Steam API
    public string m_strAchievementID;		            // The API name
    public string m_strName;				            // The name of the achievement
    public string m_strDescription;		                // The description of what the achievement is
    public bool m_bAchieved;			                // Stored here so we know if the achievement is achieved or not

    public Achievement_t(AchievementID id, string achievementID, string name, string desc)
    {
        m_eId = id;
        m_strAchievementID = achievementID;
        m_strName = name;
        m_strDescription = desc;
        m_bAchieved = false;
    }
    
}
