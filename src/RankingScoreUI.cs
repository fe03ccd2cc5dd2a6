/*
 * Shows a ranking run's score and picks between the normal and new-record images. On close it
 * restores the last area. It then either hands back to battle after a clear, or returns to the
 * HomeTop scene behind a loading screen.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingScoreUI : ZalvanoUIBase {
    public Text textScore;
    public Text textScoreEft;

    public GameObject imageScore;
    public GameObject imageNewScore;

    private bool isClear;

    public void Setup(int p_score, bool p_isNew, bool p_isClear) {
        textScore.text = p_score.ToString();
        textScoreEft.text = textScore.text;

        // Exactly one of the two images is active.
        imageScore.SetActive(p_isNew ? false : true);
        imageNewScore.SetActive(p_isNew ? true : false);

        isClear = p_isClear;
    }
    public override void OnClickCloseBtn() {
        SoundManager.instance.StopBgm(1f);
        ZalvanoPlayerData.instance.CurrentAreaID = ZalvanoPlayerData.instance.LastAreaID;
        // isClear comes from Setup.
        if (isClear) {
            EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClearComplete);
            base.OnClickCloseBtn();
        } else {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);
            Timing.RunCoroutine(StartChangeScene("HomeTop"));
        }
    }

    private IEnumerator<float> StartChangeScene(string sceneName) {
        // Pooled objects are cleared and the loading UI is opened and awaited, with a 0.2 second
        // pause, before the popup closes and the scene changes. The popup therefore stays until
        // the loading UI covers it.
        GameObjectPoolManager.instance.DestroyCachedGameObject();
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI(false)));
        yield return Timing.WaitForSeconds(0.2f);
        base.OnClickCloseBtn();
        SceneManager.instance.ChangeScene(sceneName, null);
    }
}
