/*
 * Loads scenes asynchronously and owns the loading screen, surviving scene changes as a singleton.
 * StartOpenLoadingUI creates or reuses the loading screen, and UpdateFirstUiLoadingValue moves its
 * bar. StartChangeScene reports progress through the optional callback, then destroys the screen
 * once the new scene is loaded. CurrentSceneName holds the previous scene until loading completes.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

/// <summary>
/// 場景切換與讀取畫面
/// </summary>
public class SceneManager : MonoBehaviour
{
    public delegate void ChangeSceneCallback(string sceneName, float progress, bool isDone, params object[] paramObj);

    private const string PATH_LOADING_UI = "UI/ui_loading";

    private static SceneManager m_instance = null;

    #region Static Variable
    public static SceneManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("SceneManager").AddComponent<SceneManager>();
            }

            return m_instance;
        }
    }
    #endregion
    #region Variable
    public string CurrentSceneName { get; private set; }

    private LoadingUI loadingUI;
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
        CurrentSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }
    #endregion
    #region Method
    /// <summary>
    /// 開啟讀取畫面
    /// </summary>
    /// <param name="isFirst">開機的讀取畫面: 顯示讀取進度</param>
    public IEnumerator<float> StartOpenLoadingUI(bool isFirst = false)
    {
        if (loadingUI == null)
        {
            // LoadGameObject calls back before returning, so loadingUI is set by the next line.
            ResourceManager.instance.LoadGameObject<LoadingUI>(PATH_LOADING_UI, (ui) => loadingUI = ui);
            loadingUI.transform.SetParent(UIManager.instance.UIParent, false);
        }
        // The last sibling draws on top of the other UI under the same parent.
        loadingUI.transform.SetAsLastSibling();
        loadingUI.sliderProgress.value = 0f;
        // The bar shows only on the first load; later loads show the screen without progress.
        loadingUI.sliderProgress.gameObject.SetActive(isFirst);

        // 畫面顯示後才開始讀取
        yield return Timing.WaitForOneFrame;
    }

    /// <summary>
    /// 開機讀取畫面的進度 (0~1)
    /// </summary>
    public void UpdateFirstUiLoadingValue(float value)
    {
        if (loadingUI != null)
        {
            loadingUI.sliderProgress.value = value;
        }
    }

    public void ChangeScene(string sceneName, ChangeSceneCallback callback = null)
    {
        // Timing runs the coroutine, so the scene load continues over later frames after this
        // method returns.
        Timing.RunCoroutine(StartChangeScene(sceneName, callback));
    }

    private IEnumerator<float> StartChangeScene(string sceneName, ChangeSceneCallback callback)
    {
        Debug.Log("ChangeScene: " + sceneName);
        AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
        // Each unfinished frame reports async.progress with isDone false. Completion is then
        // reported once, with 1f and true.
        while (!async.isDone)
        {
            if (callback != null)
            {
                callback(sceneName, async.progress, false);
            }
            yield return Timing.WaitForOneFrame;
        }

        CurrentSceneName = sceneName;
        if (callback != null)
        {
            callback(sceneName, 1f, true);
        }

        // 場景讀取完成, 關閉讀取畫面
        if (loadingUI != null)
        {
            // Destroying the screen and clearing the field makes the next StartOpenLoadingUI build
            // a fresh screen.
            Destroy(loadingUI.gameObject);
            loadingUI = null;
        }
        Debug.Log("ChangeScene complete: " + sceneName);
    }
    #endregion
}
