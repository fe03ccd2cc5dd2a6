/*
 * Keeps one event hub that persists across scene loads, mapping each event id to its callbacks.
 * The instance property creates the hub on first use. Awake keeps the first hub and destroys any
 * later copy. SendEvent passes its arguments to every callback that was registered when sending
 * began.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventManager : MonoBehaviour
{
    public enum EventID
    {
        UpdateLocalizationText,

        // battle
        BattleCharAnimEvent,
        BattleMobAnimEvent,
        BattleDropOutAdsSp,
        BattleFadeInOutEffect,
        BattleGetExp,
        BattlePauseEvent,
        BattleShakeCameraEvent,
        BattleShowQuestClear,
        BattleShowQuestClearComplete,
        ChangeTimeScale,
        InstantiateParticle,
        PlayOpeningMovie,
        RetireUiBossBtn,
        ContinueUiBossBtn,

        // menu
        MenuUiCloseAllSub,
        MenuUiHomeTopOfflineRewardUpdateSp,
        MenuUiUpdateSp,
        HomeTopChangeSetting,
        HomeTopRevertSetting,
        HomeTopUpdateBp,
        SetCurrentPartner,
        UpdateBag,
        UpdatePartnerSkillBuff,
        UpdateSkillRune,
        UpdateSkillUnlock,
        UpdateVioletAmount,
        UpdateVioletAmountWindow,
        ShopUiPurchasing,
        TipAds,

        // settings
        SettingsEnableMoonMoon,
        SettingsGesture,
        SettingsVolume,
    }

    /// <summary>
    /// Callbacks receive the sender's arguments as one object array and must cast the values
    /// themselves.
    /// </summary>
    public delegate void EventCallback(params object[] args);

    private static EventManager m_instance = null;

    #region Static Variable
    public static EventManager instance
    {
        get
        {
            if (m_instance == null)
            {
                // AddComponent runs Awake straight away on the new active object, and Awake also
                // sets m_instance to it.
                m_instance = new GameObject("EventManager").AddComponent<EventManager>();
            }

            return m_instance;
        }
    }
    #endregion
    #region Variable
    private Dictionary<EventID, List<EventCallback>> dicEvent = new Dictionary<EventID, List<EventCallback>>();
    #endregion
    #region MonoBehaviour
    private void Awake()
    {
        // A second EventManager, such as one placed in a scene after a hub already exists,
        // destroys itself and keeps the first hub.
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
    }
    #endregion
    #region Method
    public void RegisterEvent(EventID id, EventCallback callback)
    {
        List<EventCallback> listCallback = null;
        if (!dicEvent.TryGetValue(id, out listCallback))
        {
            listCallback = new List<EventCallback>();
            dicEvent[id] = listCallback;
        }

        // Registering the same delegate twice for one id adds it only once, so it runs once per
        // send.
        if (!listCallback.Contains(callback))
        {
            listCallback.Add(callback);
        }
    }

    public void UnRegisterEvent(EventID id, EventCallback callback)
    {
        List<EventCallback> listCallback = null;
        if (dicEvent.TryGetValue(id, out listCallback))
        {
            // Remove drops the first equal delegate. Unknown ids or callbacks are ignored.
            listCallback.Remove(callback);
        }
    }

    public void SendEvent(EventID id, params object[] args)
    {
        List<EventCallback> listCallback = null;
        if (!dicEvent.TryGetValue(id, out listCallback))
        {
            return;
        }

        // a handler may register or unregister while the event is sent
        EventCallback[] callbacks = listCallback.ToArray();
        // Because of the snapshot, a callback added during a send first runs on the next send, and
        // a callback removed during a send still runs this time.
        for (int i = 0; i < callbacks.Length; i++)
        {
            callbacks[i](args);
        }
    }
    #endregion
}
