/*
 * Menu that chooses between main and side stories. Each button closes this menu and then opens the
 * chosen story UI with a fade.
 */
using MovementEffects;


using UnityEngine;

using DarkTonic.MasterAudio;

public class SelectStoryMenuUI : ZalvanoUIBase {
    #region const

    #endregion

    #region public property

    #endregion

    #region Unity functions

    #endregion

    #region private function

    #endregion

    #region public function

    public void OnClickMainStory() {
        UIManager.instance.CloseCurrentUI();
        // The setup callback is empty; the story UI is opened as it is.
        UIManager.instance.OpenUI<StoryUI>("UI/ui_story", (StoryUI comp) => {

        }, UIManager.TransferEffect.FADE, false);
    }

    public void OnClickSubStory() {
        UIManager.instance.CloseCurrentUI();
        UIManager.instance.OpenUI<SubStoryUI>("UI/ui_sub_story", (SubStoryUI comp) => {

        }, UIManager.TransferEffect.FADE, false);
    }

    #endregion

    #region private function

    #endregion
}
