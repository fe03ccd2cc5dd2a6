/*
 * Holds tunable game numbers for battle camera shake, SP sound pacing, BP recovery and violet
 * costs in one asset, which the instance getter loads from Resources on first access and then
 * keeps in a static field.
 */
using UnityEngine;

/// <summary>
/// 遊戲設定數值 (Resources/Settings/ZalvanoDefineScriptableObject)
/// </summary>
public class ZalvanoDefineScriptableObject : ScriptableObject
{
    private const string PATH_ASSET = "Settings/ZalvanoDefineScriptableObject";

    private static ZalvanoDefineScriptableObject m_instance = null;

    #region Static Variable
    public static ZalvanoDefineScriptableObject instance
    {
        get
        {
            if (m_instance == null)
            {
                // Resources.Load gives null when no asset of this type is at the path; m_instance
                // then stays null, so each later access tries the load again.
                m_instance = Resources.Load<ZalvanoDefineScriptableObject>(PATH_ASSET);
            }

            return m_instance;
        }
    }
    #endregion
    #region Variable
    [Header("Battle")]
    // 畫面震動: x, y 震幅, z 秒數
    public Vector3 battleShakeCameraParamLow;
    public Vector3 battleShakeCameraParamMedium;
    public Vector3 battleShakeCameraParamHigh;
    // 每幾次取得SP播放一次音效
    public int spSoundCounterMod;

    [Header("BP")]
    // 回復1點BP的秒數
    public int bpRecoverTime;
    // 用紫晶回復BP: x BP, y 每點BP的紫晶
    public Vector2 bpRecovberCost;

    [Header("Violet")]
    // 轉蛋費用
    public int gachaCost;
    // 轉蛋保底次數
    public int chestCountProtect;
    // 頭目戰接關費用
    public int continueCost;
    #endregion
}
