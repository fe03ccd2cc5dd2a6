/*
 * Runs one-time tutorial popups and records each completion in PlayerPrefs as 1 under a key built
 * from the state. StartTutorial is a coroutine for the MovementEffects Timing runner. It claims
 * currentState so only one tutorial runs at a time, waits until TargetUIloadingComplete is true,
 * shows that state's tutorial table text in a common info popup, and waits for the popup to be
 * destroyed. Only then does it save completion and free the state. IsDoingTutorial also reports
 * tutorialStep, which this class never changes.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

/// <summary>
/// 教學: 完成的教學記錄在PlayerPrefs
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public enum TUTORIAL_STATE
    {
        NONE = 0,
        FREE_MOON_MOON = 1,
        FREE_MOON_MOON2 = 2,
        SKILL_RUNE = 3,
        RATING = 4,
        PLATINUM_TRIAL_RANK = 5,
        GOD_REALM = 6,
    }

    public enum TUTORIAL_STEP
    {
        NONE,
        STEP_FREE_CHEST_1,
        STEP_FREE_CHEST_2,
        STEP_FREE_CHEST_3,
    }

    // {0}: TUTORIAL_STATE
    private const string KEY_TUTORIAL = "zalvano_tutorial_{0}";

    private static TutorialManager m_instance = null;

    #region Static Variable
    public static TutorialManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("TutorialManager").AddComponent<TutorialManager>();
            }

            return m_instance;
        }
    }
    #endregion
    #region Variable
    // 進行中的教學步驟
    public TUTORIAL_STEP tutorialStep = TUTORIAL_STEP.NONE;
    // 教學指向的畫面已讀取完成
    public bool TargetUIloadingComplete = false;

    private TUTORIAL_STATE currentState = TUTORIAL_STATE.NONE;
    #endregion
    #region MonoBehaviour
    private void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
    }
    #endregion
    #region Method
    public bool IsDoingTutorial()
    {
        return currentState != TUTORIAL_STATE.NONE || tutorialStep != TUTORIAL_STEP.NONE;
    }

    public bool IsTutorialComplete(TUTORIAL_STATE state)
    {
        // string.Format writes the enum member name, so the key reads, for example,
        // zalvano_tutorial_SKILL_RUNE; renaming a member loses its saved completion.
        return PlayerPrefs.GetInt(string.Format(KEY_TUTORIAL, state), 0) == 1;
    }

    /// <summary>
    /// 記錄教學完成
    /// </summary>
    public void SaveTutorial(TUTORIAL_STATE state)
    {
        PlayerPrefs.SetInt(string.Format(KEY_TUTORIAL, state), 1);
    }

    /// <summary>
    /// 開始教學(未完成時): 畫面讀取完成後顯示教學說明(tutorial表格id = state), 關閉後記錄完成
    /// </summary>
    public IEnumerator<float> StartTutorial(TUTORIAL_STATE state)
    {
        // A finished tutorial, or any call while another one is running, ends at once without
        // saving anything.
        if (IsTutorialComplete(state) || currentState != TUTORIAL_STATE.NONE)
        {
            yield break;
        }

        currentState = state;
        // This flag is not reset here, so once it is true later tutorials skip the wait.
        while (!TargetUIloadingComplete)
        {
            yield return Timing.WaitForOneFrame;
        }

        TutorialData data = null;
        // A state without a tutorial row skips the popup but is still saved as complete.
        TableManager.instance.GetLoadedTable<TutorialTable>(TutorialTable.TABLE_NAME).dicTableData.TryGetValue((int)state, out data);
        if (data != null)
        {
            CommonInfoUI tutorialUI = null;
            // Opens with a fade and without hiding the current screen. The callback captures the
            // instance so the loop below can watch it.
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (ui) =>
            {
                tutorialUI = ui;
                ui.Setup(string.Empty, data.text);
            }, UIManager.TransferEffect.FADE, false);
            // 關閉後(物件已Destroy)完成
            while (tutorialUI != null)
            {
                // A destroyed Unity object compares equal to null, which ends this wait.
                yield return Timing.WaitForOneFrame;
            }
        }

        // Saved only after the popup closes, so quitting mid-tutorial shows it again on the next
        // run.
        SaveTutorial(state);
        currentState = TUTORIAL_STATE.NONE;
    }
    #endregion
}
