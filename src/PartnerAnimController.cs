/*
 * Drives a partner's Animator by state hashes: attack, run/idle and the move-out exit, which also
 * destroys the partner. Animation events on the clips call the OnAnim methods, which forward
 * attack timing, camera shake, particles and sounds. Moveout reads the length of the clip it
 * starts and destroys the object after it. Its callers can wait the returned time.
 */
using UnityEngine;

using System.Collections;

public class PartnerAnimController : MonoBehaviour {
    #region fields
    public Animator animator;

    // for Top
    public Vector3 partnerUiOffset;
    public Vector3 shopChestUiOffset;

    #endregion

    #region const
    /// <summary>
    /// Hashes are computed once per instance so Play does not hash the state name on every call.
    /// </summary>
    private readonly int HASH_PARTNER_IDLE = Animator.StringToHash("anim_pt_idle");
    private readonly int HASH_PARTNER_ATK = Animator.StringToHash("anim_pt_atk");
    private readonly int HASH_PARTNER_MOVEIN = Animator.StringToHash("anim_pt_movein");
    private readonly int HASH_PARTNER_MOVEOUT = Animator.StringToHash("anim_pt_moveout");
    private readonly int HASH_PARTNER_RUN = Animator.StringToHash("anim_pt_run");

    private readonly int HASH_TRIGGER_ATK = Animator.StringToHash("triggerAtk");
    #endregion


    #region public function

    /// <summary>
    /// 切戰鬥夥伴攻擊
    /// </summary>
    public void Attack() {
        // Normalized time 0 restarts the attack even when the attack state is already playing.
        this.animator.Play(HASH_PARTNER_ATK, 0, 0);
    }

    public void Run(bool enable) {
        if (enable) {
            this.animator.Play(HASH_PARTNER_RUN);

        } else {
            this.animator.Play(HASH_PARTNER_IDLE);
        }
    }

    /// <summary>
    /// return animDuration
    /// </summary>
    public float Moveout(bool noWait = false) {
        // Stays 0 when noWait destroys the object at once.
        float animDuration = 0f;

        if (noWait) {
            GameObject.Destroy(this.gameObject);

        } else {
            this.animator.Play(HASH_PARTNER_MOVEOUT);
            // the state info is that of the old state until the animator updates
            this.animator.Update(0f);

            // The Update(0f) above makes this the move-out state's length and not the previous
            // state's. Destroy is delayed by exactly that length, and the caller gets the same
            // value back.
            animDuration = this.animator.GetCurrentAnimatorStateInfo(0).length;
            GameObject.Destroy(this.gameObject, animDuration);
        }


        return animDuration;
    }

    private void OnBattlePartnerMoveout(params object[] args) {
        Debug.Log("OnBattlePartnerMoveout");
        StartCoroutine(StartMoveoutPartner());
    }

    IEnumerator StartMoveoutPartner() {
        // Waits one frame before starting the move-out. The object is destroyed a fixed 3 seconds
        // later, whatever the clip's length.
        yield return null;

        this.animator.Play(HASH_PARTNER_MOVEOUT);

        GameObject.Destroy(this.gameObject, 3);
    }


    #endregion

    #region anim event
    public void OnAnimAtk() {
        // Same event as OnAnimAtkMultiple with a factor of 1, for clips whose event carries no
        // factor.
        EventManager.instance.SendEvent(EventManager.EventID.BattleMobAnimEvent, BattleAnimEvent.PartnerAtkMultiple, 1f);
    }

    public void OnAnimAtkMultiple(float factor) {
        EventManager.instance.SendEvent(EventManager.EventID.BattleMobAnimEvent, BattleAnimEvent.PartnerAtkMultiple, factor);
    }

    public void OnAnimAtkEnd() {
        EventManager.instance.SendEvent(EventManager.EventID.BattleMobAnimEvent, BattleAnimEvent.PartnerAtkEnd);
    }

    public void OnAnimShakeCamera(ShakeCameraParam shakeCameraParam) {
        EventManager.instance.SendEvent(EventManager.EventID.BattleShakeCameraEvent, shakeCameraParam);
    }


    public void OnAnimInstantiateParticle(string particleName) {
        EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
    }

    /// <summary>
    /// Sends the same InstantiateParticle event as OnAnimInstantiateParticle.
    /// </summary>
    public void OnAnimPlayParticle(string particleName) {
        EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
    }

    public void OnAnimPlaySound(string soundName) {
        SoundManager.instance.PlaySound(soundName);
    }
    #endregion
}
