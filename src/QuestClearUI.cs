/*
 * Plays the quest-clear banner when BattleShowQuestClear is received: a Spine animation, an
 * Animator state and a sound. When the Spine track completes, it stops the BGM and announces
 * BattleShowQuestClearComplete. The event is registered in Start and unregistered in OnDestroy,
 * which also stops a running banner coroutine. A new request restarts the banner.
 */
using MovementEffects;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

public class QuestClearUI : MonoBehaviour {
    #region const
    public const string SOUNDFX_QUEST_CLEAR = "questClear";
    private const string ANIM_SPINE_PLAY = "2";
    #endregion

    #region animator hash
    private readonly int HASH_ANIM_QUEST_CLEAR = Animator.StringToHash("anim_ui_quest_clear");
    #endregion

    #region fields
    public SkeletonGraphic skeletonGraphic;
    public Animator blackAnim;
    #endregion

    #region
    private CoroutineHandle CoroutineQuestClearAnim;
    private CanvasGroup canvasGroup;
    #endregion

    // Use this for initialization
    private void Awake() {
        // Cached here because the banner coroutine forces its alpha to 1.
        this.canvasGroup = this.GetComponent<CanvasGroup>();
    }

    private void Start() {
        // The completion event fires when a Spine animation on this skeleton finishes. That is
        // when the quest clear is reported as complete.
        skeletonGraphic.AnimationState.Complete += OnSpineComplete;

        // event
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleShowQuestClear, OnBattleShowQuestClear);
    }

    void OnDestroy() {
        Timing.KillCoroutines(CoroutineQuestClearAnim);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleShowQuestClear, OnBattleShowQuestClear);
    }

    private void OnBattleShowQuestClear(params object[] args) {
        // 開頭排行榜:強制緊急關閉排行榜顯示 
        if (RankingManager.instance.isActive) {
            // If the ranking display is active, the event only closes it and returns. No banner or
            // sound plays for this request, and no completion event follows from it.
            RankingManager.instance.UnRegisterEvent(true);
            return;
        }

        // Any earlier banner coroutine is stopped before a new one starts, so only one runs.
        if (CoroutineQuestClearAnim.IsValid) {
            Timing.KillCoroutines(CoroutineQuestClearAnim);
        }

        CoroutineQuestClearAnim = Timing.RunCoroutine(OnStartQuestClearAnim());
    }

    private IEnumerator<float> OnStartQuestClearAnim() {
        if (this.canvasGroup.alpha != 1f) {
            this.canvasGroup.alpha = 1f;
        }

        // Track 0, not looping, so the Spine Complete callback fires once when the animation ends.
        skeletonGraphic.AnimationState.SetAnimation(0, ANIM_SPINE_PLAY, false);
        this.blackAnim.Play(HASH_ANIM_QUEST_CLEAR);

        SoundManager.instance.PlayJungle(SOUNDFX_QUEST_CLEAR);

        yield return Timing.WaitForOneFrame;
    }

    private void OnSpineComplete(Spine.TrackEntry trackEntry) {
        // The BGM is stopped before the completion event goes out.
        SoundManager.instance.StopBgm(1);
        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClearComplete);
    }


}
