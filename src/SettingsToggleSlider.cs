/*
 * Renders an on/off switch as a slider between 0 and 1. Setup sets the state and jumps the slider
 * directly, without raising onSliderToggle. A click flips the state, raises onSliderToggle and
 * animates the slider over 0.1 seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class SettingsToggleSlider : MonoBehaviour
{
    [Serializable]
    public class OnSliderToggle : UnityEngine.Events.UnityEvent<SettingsToggleSlider, bool>
    {
    }

    private const float MAX_VALUE = 1;

    private const float MIN_VALUE = 0;

    private const float TWEEN_TIME = 0.1f;

    public Slider slider;

    private bool toggleEnable;

    public OnSliderToggle onSliderToggle;

    public void Setup(int enable)
    {
        // Any value other than 1, including negative numbers, counts as off.
        if (enable == 1)
        {
            Setup(true);
        }
        else
        {
            Setup(false);
        }
    }

    public void Setup(bool enable)
    {
        toggleEnable = enable;
        if (toggleEnable)
        {
            slider.value = MAX_VALUE;
        }
        else
        {
            slider.value = MIN_VALUE;
        }
    }

    private void ToggleSlider(bool enable)
    {
        toggleEnable = enable;
        if (onSliderToggle != null)
        {
            // Listeners are invoked before the animation starts, so they see the new state
            // immediately.
            onSliderToggle.Invoke(this, toggleEnable);
        }
        // Any running tween is cancelled so that rapid clicks do not leave two tweens writing the
        // slider. The new tween starts from the current value; for example, a reversal at 0.4
        // animates from 0.4 back to 0.
        LeanTween.cancel(slider.gameObject);
        if (toggleEnable)
        {
            LeanTween.value(slider.gameObject, OnTweenSlider, slider.value, MAX_VALUE, TWEEN_TIME);
        }
        else
        {
            LeanTween.value(slider.gameObject, OnTweenSlider, slider.value, MIN_VALUE, TWEEN_TIME);
        }
    }

    private void OnTweenSlider(float value)
    {
        slider.value = value;
    }

    public void OnClickToggleSilder()
    {
        ToggleSlider(!toggleEnable);
    }
}
