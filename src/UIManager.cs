/*
 * Keeps a stack of open screens under one persistent UIParent and runs their open and close
 * transitions. OpenUI loads a prefab through ResourceManager, parents it, optionally hides the
 * current top screen and records it against the new one, pushes the new screen, and starts a fade
 * or an Open animation. CloseCurrentUI and CloseUI pop a screen through Close, which calls
 * RemoveUI at once and destroys the object after the transition. RemoveUI also restores the hidden
 * screen; it is static and public and returns quietly when no manager exists. The Escape key
 * closes the top screen unless back is disabled or the screen refuses it.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public enum TransferEffect
    {
        NONE,
        FADE,
        ANIMATION,
    }

    public delegate void CloseComplete();

    private const float FADE_TIME = 0.2f;
    private const float ANIMATION_TIME = 0.3f;
    private const string ANIM_OPEN = "Open";
    private const string ANIM_CLOSE = "Close";

    private static UIManager m_instance = null;

    #region Static Variable
    public static UIManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("UIManager").AddComponent<UIManager>();
            }

            return m_instance;
        }
    }
    #endregion
    #region Variable
    /// <summary>
    /// Created in Awake as a child of the manager, so opened screens survive scene loads along with
    /// it.
    /// </summary>
    public Transform UIParent { get; private set; }
    // 停用返回鍵(教學中等)
    public bool StopUseBackBtn = false;

    // 開啟中的畫面, 最後一個為目前的畫面
    private List<ZalvanoUIBase> listUI = new List<ZalvanoUIBase>();
    // 開啟時移出的畫面 (key: 開啟的畫面)
    private Dictionary<ZalvanoUIBase, ZalvanoUIBase> dicMoveOutFace = new Dictionary<ZalvanoUIBase, ZalvanoUIBase>();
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

        UIParent = new GameObject("UIParent").transform;
        UIParent.SetParent(transform, false);
    }

    private void Update()
    {
        // Android返回鍵
        if (Input.GetKeyDown(KeyCode.Escape) && !StopUseBackBtn)
        {
            // Only the top of the stack reacts to the back key.
            ZalvanoUIBase ui = GetCurrentUI();
            if (ui != null && ui.CanReturnBtnClose)
            {
                ui.OnClickCloseBtn();
            }
        }
    }
    #endregion
    #region Method
    /// <summary>
    /// 開啟畫面
    /// </summary>
    /// <param name="faceMoveOut">目前的畫面在新畫面開啟時移出(隱藏), 關閉後回來</param>
    public void OpenUI<T>(string path, Action<T> onComplete = null, TransferEffect transferEffect = TransferEffect.FADE, bool faceMoveOut = true) where T : ZalvanoUIBase
    {
        // The load may finish later, so the top screen to hide and the stack position are decided
        // when this callback runs, not when OpenUI is called.
        ResourceManager.instance.LoadGameObject<T>(path, (ui) =>
        {
            ui.transform.SetParent(UIParent, false);
            // As the last sibling, the new screen draws over the earlier screens.
            ui.transform.SetAsLastSibling();
            ui.transferEffect = transferEffect;

            ZalvanoUIBase face = GetCurrentUI();
            if (faceMoveOut && face != null)
            {
                // Alpha 0 also turns off raycasts, so the hidden screen takes no clicks.
                SetFaceAlpha(face, 0f);
                // Keyed by the new screen, so removing that screen brings this one back.
                dicMoveOutFace[ui] = face;
            }
            listUI.Add(ui);

            // NONE matches no case, so the screen appears with no transition.
            switch (transferEffect)
            {
                case TransferEffect.FADE:
                    Timing.RunCoroutine(StartFade(ui, 0f, 1f, null));
                    break;
                case TransferEffect.ANIMATION:
                    PlayAnimation(ui, ANIM_OPEN);
                    break;
            }

            if (onComplete != null)
            {
                // Runs right after the transition starts, not after it ends.
                onComplete(ui);
            }
        });
    }

    /// <summary>
    /// 關閉目前的畫面
    /// </summary>
    public void CloseCurrentUI(CloseComplete onComplete = null, TransferEffect? transferEffect = null)
    {
        ZalvanoUIBase ui = GetCurrentUI();
        if (ui == null)
        {
            Debug.LogWarning("CloseCurrentUI: no ui");
            return;
        }

        // A null argument falls back to the effect the screen was opened with.
        Close(ui, transferEffect ?? ui.transferEffect, onComplete);
    }

    /// <summary>
    /// 關閉指定的畫面
    /// </summary>
    public void CloseUI(GameObject go)
    {
        ZalvanoUIBase ui = listUI.Find(x => x.gameObject == go);
        if (ui == null)
        {
            // 已在關閉中或不是由OpenUI開啟
            Destroy(go);
            return;
        }

        Close(ui, ui.transferEffect, null);
    }

    /// <summary>
    /// 畫面被Destroy時從列表移除, 移出的畫面回來
    /// </summary>
    public static void RemoveUI(ZalvanoUIBase ui)
    {
        if (m_instance == null)
        {
            return;
        }

        // Remove does nothing for a screen that is not listed, so a second call changes nothing,
        // as when Close ran before the object is destroyed.
        m_instance.listUI.Remove(ui);
        ZalvanoUIBase face = null;
        if (m_instance.dicMoveOutFace.TryGetValue(ui, out face))
        {
            m_instance.dicMoveOutFace.Remove(ui);
            // The hidden screen may have been destroyed in the meantime; Unity's null check skips
            // it then.
            if (face != null)
            {
                SetFaceAlpha(face, 1f);
            }
        }
    }

    private ZalvanoUIBase GetCurrentUI()
    {
        return listUI.Count > 0 ? listUI[listUI.Count - 1] : null;
    }

    private void Close(ZalvanoUIBase ui, TransferEffect transferEffect, CloseComplete onComplete)
    {
        // Removing before the transition makes the screen below current at once and restores any
        // hidden screen while this one is still fading out.
        RemoveUI(ui);

        switch (transferEffect)
        {
            case TransferEffect.FADE:
                // The destroy and the callback run only once the fade completes.
                Timing.RunCoroutine(StartFade(ui, 1f, 0f, () => DestroyUI(ui, onComplete)));
                break;
            case TransferEffect.ANIMATION:
                PlayAnimation(ui, ANIM_CLOSE);
                // Waits a fixed 0.3 s, whatever the length of the clip.
                Timing.RunCoroutine(StartWaitClose(ui, onComplete));
                break;
            default:
                DestroyUI(ui, onComplete);
                break;
        }
    }

    private void DestroyUI(ZalvanoUIBase ui, CloseComplete onComplete)
    {
        if (ui != null)
        {
            Destroy(ui.gameObject);
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private IEnumerator<float> StartFade(ZalvanoUIBase ui, float from, float to, Action onFinish)
    {
        CanvasGroup canvasGroup = GetCanvasGroup(ui);
        float time = 0f;
        // The start alpha is set before the first frame, so an opening screen is invisible from
        // the moment it is added.
        canvasGroup.alpha = from;
        while (time < FADE_TIME)
        {
            yield return Timing.WaitForOneFrame;
            // If the screen is destroyed mid-fade, the coroutine stops and onFinish never runs.
            if (ui == null)
            {
                yield break;
            }
            time += Time.deltaTime;
            // For example, at time 0.1 alpha is halfway between from and to. Time may overshoot
            // 0.2, and Lerp clamps at the end value.
            canvasGroup.alpha = Mathf.Lerp(from, to, time / FADE_TIME);
        }

        if (onFinish != null)
        {
            onFinish();
        }
    }

    private IEnumerator<float> StartWaitClose(ZalvanoUIBase ui, CloseComplete onComplete)
    {
        yield return Timing.WaitForSeconds(ANIMATION_TIME);
        DestroyUI(ui, onComplete);
    }

    private static void PlayAnimation(ZalvanoUIBase ui, string stateName)
    {
        // Screens without an Animator get no animation, but an ANIMATION close still waits the
        // fixed time before destroying.
        Animator animator = ui.GetComponent<Animator>();
        if (animator != null)
        {
            animator.Play(stateName);
        }
    }

    private static void SetFaceAlpha(ZalvanoUIBase face, float alpha)
    {
        CanvasGroup canvasGroup = GetCanvasGroup(face);
        canvasGroup.alpha = alpha;
        // Any alpha above 0 lets the screen receive clicks again.
        canvasGroup.blocksRaycasts = alpha > 0f;
    }

    private static CanvasGroup GetCanvasGroup(ZalvanoUIBase ui)
    {
        // A CanvasGroup is added when missing, so any screen can be faded.
        CanvasGroup canvasGroup = ui.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = ui.gameObject.AddComponent<CanvasGroup>();
        }
        return canvasGroup;
    }
    #endregion
}
