/*
 * Formats analytics events as one log line each; for example, LogGetChest("12") writes "Analytics:
 * get_chest item_id=12". Each public method pairs a fixed event name with a fixed parameter name,
 * except LogGodRealm, whose action argument becomes the parameter name.
 */
using UnityEngine;

/// <summary>
/// 分析事件, 記錄在log
/// </summary>
public static class ZalvanoAnalyticsManager
{
    private const string EVENT_ADS_REWARD = "ads_reward";
    private const string EVENT_GET_CHEST = "get_chest";
    private const string EVENT_GOD_REALM = "god_realm";
    private const string EVENT_SET_SKILL = "set_skill";

    public static void LogAdsReward(string violet)
    {
        LogEvent(EVENT_ADS_REWARD, "violet", violet);
    }

    public static void LogGetChest(string itemId)
    {
        LogEvent(EVENT_GET_CHEST, "item_id", itemId);
    }

    public static void LogGodRealm(string action, string godRealmId)
    {
        // The action argument is used as the parameter name and godRealmId as its value.
        LogEvent(EVENT_GOD_REALM, action, godRealmId);
    }

    public static void LogSetSkill(string skillId)
    {
        LogEvent(EVENT_SET_SKILL, "skill_id", skillId);
    }

    private static void LogEvent(string eventName, string paramName, string paramValue)
    {
        Debug.LogFormat("Analytics: {0} {1}={2}", eventName, paramName, paramValue);
    }
}
