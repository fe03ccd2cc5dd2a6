/*
 * Scrolls the credits rect to RollingPos on Y over RollingTime seconds with LeanTween, then closes
 * the panel through the base close handler.
 */
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class EdStaffRollUI : ZalvanoUIBase
{

   
    public RectTransform rect;
    public float RollingPos = 2200;
    public float RollingTime = 20;

    // Use this for initialization
    public void Setup () {

		

        LeanTween.moveY(rect, RollingPos, RollingTime).setOnComplete(()=> {
            OnAutoClose();
        });
    }

    void OnAutoClose()
    {
        base.OnClickCloseBtn();
    }

}
