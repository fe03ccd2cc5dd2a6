/*
 * Tracks one platinum trial run at a time as a persistent singleton. RegisterEvent stores the
 * trial, sets isActive and listens for the boss retire button. UnRegisterEvent, called directly or
 * by that retire event, stops listening, computes the score, saves it when it beats the stored
 * best and opens the score screen. RegisterEvent must come first, because UnRegisterEvent reads
 * the stored trial.
 */
using UnityEngine;

/// <summary>
/// 進行中のプラチナ試練: 開始から終了まで、終了時にスコアを計算して最高スコアを保存する
/// </summary>
public class RankingManager : MonoBehaviour
{
    private const string PATH_RANKING_SCORE_UI = "UI/ui_rankingScore";

    private static RankingManager m_instance = null;

    #region Static Variable
    public static RankingManager instance
    {
        get
        {
            if (m_instance == null)
            {
                // AddComponent runs Awake at once, which registers the new object and keeps it
                // across scenes.
                m_instance = new GameObject("RankingManager").AddComponent<RankingManager>();
            }

            return m_instance;
        }
    }
    #endregion
    #region Variable
    public bool isActive { get; private set; }

    private PlatinumTrialData platinumTrialData;
    #endregion
    #region MonoBehaviour
    private void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning("RankingManager has been instantiated.");
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "RankingManager";
    }
    #endregion
    #region Method
    /// <summary>
    /// 試練を開始する
    /// </summary>
    public void RegisterEvent(PlatinumTrialData p_platinumTrialData)
    {
        platinumTrialData = p_platinumTrialData;
        isActive = true;
        // ボスから撤退したら試練は失敗
        EventManager.instance.RegisterEvent(EventManager.EventID.RetireUiBossBtn, OnRetireUiBossBtn);
    }

    /// <summary>
    /// 試練を終了する: スコアを計算して、最高スコアなら保存し、スコア画面を開く
    /// </summary>
    public void UnRegisterEvent(bool isClear)
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.RetireUiBossBtn, OnRetireUiBossBtn);
        isActive = false;

        AreaData areaData = TableManager.instance.GetLoadedTable<AreaTable>("area").dicTableData[platinumTrialData.areaId];
        int wave = isClear ? areaData.wave : areaData.currentWaveCount;
        // Example: with wavePoint 100 and clearPoint 500, clearing 10 waves gives 10 * 100 + 500 =
        // 1500, and retiring at wave 4 gives 400.
        int score = wave * platinumTrialData.wavePoint + (isClear ? platinumTrialData.clearPoint : 0);

        // trialGroupId counts from 1, while RankingScores is indexed from 0.
        int groupIdx = platinumTrialData.trialGroupId - 1;
        // The check is strictly greater, so tying the best score neither saves it nor marks it
        // new.
        bool isNew = score > ZalvanoPlayerData.instance.RankingScores[groupIdx];
        if (isNew)
        {
            ZalvanoPlayerData.instance.RankingScores[groupIdx] = score;
            ZalvanoPlayerData.instance.UpdateScore();
        }

        UIManager.instance.OpenUI<RankingScoreUI>(PATH_RANKING_SCORE_UI, (ui) =>
        {
            ui.Setup(score, isNew, isClear);
        });
    }

    private void OnRetireUiBossBtn(params object[] args)
    {
        UnRegisterEvent(false);
    }
    #endregion
}
