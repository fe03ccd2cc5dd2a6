/*
 * Skill cut-in overlay that moves itself to the first sibling on Start and closes itself. It
 * closes when its animation reports the end or after 2.1 seconds, whichever comes first.
 */
using System.Collections;

using UnityEngine;

using MovementEffects;
using System.Collections.Generic;

public class ZalvanoSkillCutinUI : ZalvanoUIBase {


    // Use this for initialization
    void Start() {
        // 突顯skill cut in
        base.transform.SetAsFirstSibling();

        // 一定時間後自動關閉
        Timing.RunCoroutine(StartAutoCloseUI());
    }

    private IEnumerator<float> StartAutoCloseUI() {
        yield return Timing.WaitForSeconds(2.1f);   // animation cutin動作的時間

        // Closes even if OnAnimCutinFinish was never called.
        UIManager.instance.CloseUI(this.gameObject);
    }


    #region
    public void OnAnimCutinFinish() {
        UIManager.instance.CloseUI(this.gameObject);
    }

    #endregion

}
