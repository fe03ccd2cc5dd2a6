using UnityEngine;

public class ShopChestUIAnimEvent : MonoBehaviour {

    public ShopChestUI shopChestUI;

    private const string SOUND_START = "Chest_star";

    /// <summary>
    /// <para> 상자 깠을시 보상을 보여주는 이벤트 </para>
    /// <para> LV UP </para>
    /// </summary>
    public void OnAnimationShowReward() {
        shopChestUI.ActiveReward();
    }

    /// <summary>
    /// 대량 합성
    /// </summary>
    public void OnAnimatioHideLayout2() {
        shopChestUI.HideLayout2AnimDone();
    }

    public void OnAnimationEnd() {
        shopChestUI.CanTouch = true;
        shopChestUI.extraItemMsg.gameObject.SetActive(true);
    }

    public void OnAnimPlaySound(string soundName) {
        SoundManager.instance.PlaySound(soundName);
    }

    public void OnAnimPlayStarsSound(int idx) {
        if(shopChestUI.CanPlayStarSound(idx)) {
            SoundManager.instance.PlaySound(SOUND_START);
        }
    }
}
