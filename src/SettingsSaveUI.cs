/*
 * Drives a cloud save and load panel for player data. Start fills the last-save label and, when
 * the player is not logged in, opens a dialog offering login. Save and load each ask for
 * confirmation, check the network, open a connecting overlay held in interConectUI and then call
 * the login manager. Each result handler closes that overlay and clears the field. A load is
 * refused within 24 hours of the previous one; otherwise the new load time is stored remotely
 * first, and only then is the downloaded data passed to SaveDataAndQuit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class SettingsSaveUI : ZalvanoUIBase
{
    public Transform imageBg;

    public GameObject textNetworkConnecting;

    public Text textLastSaveTime;

    /// <summary>
    /// Holds the re-serialized player data between OnLoadResult and OnSaveLastLoadTimeResult. It is
    /// set only after the cooldown check passes.
    /// </summary>
    private string loadResultMsg;

    /// <summary>
    /// Set when the connecting overlay finishes opening. Each result handler closes the overlay and
    /// nulls this field, so a later handler does not close it a second time.
    /// </summary>
    private InterConectUI interConectUI;

    private const string SETTINGSUI_NO_SAVE = "SETTINGSUI_NO_SAVE";

    private const string SETTINGSUI_LAST_SAVE = "SETTINGSUI_LAST_SAVE";

    private const string SETTINGSUI_SAVE_CONFIRM_TITLE = "SETTINGSUI_SAVE_CONFIRM_TITLE";

    private const string SETTINGSUI_SAVE_CONFIRM = "SETTINGSUI_SAVE_CONFIRM";

    private const string SETTINGSUI_LOAD_CONFIRM_TITLE = "SETTINGSUI_LOAD_CONFIRM_TITLE";

    private const string SETTINGSUI_LOAD_CONFIRM = "SETTINGSUI_LOAD_CONFIRM";

    private void Start()
    {
        // Runs before the login check, so the label is already filled when the login dialog opens
        // on top of the panel.
        Setup();
        if (!ZalvanoLoginManager.instance.IsLogined)
        {
            ShowNeedLoginUI();
        }
    }

    /// <summary>
    /// Shows the outcome in a dialog and closes the connecting overlay. A failed login also closes
    /// the whole panel.
    /// </summary>
    private void OnLoginResult(bool isSuccess, string msg, ZalvanoLoginManager.ReturnCode returnCode)
    {
        UIManager.instance.OpenUI<CommonInfoUI>(path: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui)
        {
            UnityEngine.Debug.LogError(msg);
            string msgFormat;
            if (isSuccess)
            {
                msgFormat = LocalizationManager.instance.GetString("SETTINGSUI_ALREADY_LOGIN", false);
            }
            else if (returnCode == ZalvanoLoginManager.ReturnCode.User_Cancel)
            {
                msgFormat = LocalizationManager.instance.GetString("SETTINGSUI_USER_CANCEL", false);
            }
            else
            {
                msgFormat = LocalizationManager.instance.GetString("SETTINGSUI_LOGIN_FAILDED", true);
            }
            // The return code is passed as an int argument, so a localized string containing {0}
            // shows the numeric code.
            ui.Setup(string.Format(msgFormat, (int)returnCode), null, null);
        });
        if (interConectUI != null)
        {
            interConectUI.OnClickCloseBtn();
            interConectUI = null;
        }
        if (!isSuccess)
        {
            OnClickCloseBtn();
        }
    }

    private void Setup()
    {
        var lastSaveTime = ZalvanoLoginManager.GetLastSaveTime();
        // A zero tick count is the default DateTime, and it is treated as meaning no save exists
        // yet.
        if (lastSaveTime.Ticks == 0L)
        {
            textLastSaveTime.text = LocalizationManager.instance.GetString(SETTINGSUI_NO_SAVE, false);
        }
        else
        {
            // ToLocalTime treats a value whose Kind is not Local as UTC before converting it to
            // local time.
            textLastSaveTime.text = LocalizationManager.instance.GetString(SETTINGSUI_LAST_SAVE, true) + lastSaveTime.ToLocalTime();
        }
    }

    public void OnClickBtnSave()
    {
        if (ZalvanoLoginManager.instance.IsLogined)
        {
            UIManager.instance.OpenUI<CommonInfoUI>(path: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui)
            {
                ui.Setup(LocalizationManager.instance.GetString(SETTINGSUI_SAVE_CONFIRM_TITLE, false), LocalizationManager.instance.GetString(SETTINGSUI_SAVE_CONFIRM, false), delegate
                {
                    // This check only rules out having no network at all; the request can still
                    // fail later and is reported through OnSaveResult.
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        UIManager.instance.OpenUI<CommonInfoUI>(path: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui2)
                        {
                            ui2.Setup(LocalizationManager.instance.GetString("SETTINGSUI_NO_NETWORK", false), null, null);
                        });
                    }
                    else
                    {
                        // The save request is sent only once the overlay has opened, so
                        // interConectUI is set before OnSaveResult tries to close it.
                        UIManager.instance.OpenUI<InterConectUI>(path: "UI/ui_inter_conect", onComplete: delegate (InterConectUI ui2)
                        {
                            interConectUI = ui2;
                            ZalvanoLoginManager.instance.SaveData(ZalvanoPlayerData.SaveToPlayerPrefs(false), OnSaveResult);
                        });
                    }
                }, delegate
                {
                    UnityEngine.Debug.Log("OnClickBtnSave: cancel");
                });
            });
        }
        else
        {
            ShowNeedLoginUI();
        }
    }

    public void OnClickBtnLoad()
    {
        if (ZalvanoLoginManager.instance.IsLogined)
        {
            // Mirrors the save flow, except that the request is LoadData and the result goes to
            // OnLoadResult.
            UIManager.instance.OpenUI<CommonInfoUI>(path: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui)
            {
                ui.Setup(LocalizationManager.instance.GetString(SETTINGSUI_LOAD_CONFIRM_TITLE, false), LocalizationManager.instance.GetString(SETTINGSUI_LOAD_CONFIRM, true), delegate
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        UIManager.instance.OpenUI<CommonInfoUI>(path: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui2)
                        {
                            ui2.Setup(LocalizationManager.instance.GetString("SETTINGSUI_NO_NETWORK", false), null, null);
                        });
                    }
                    else
                    {
                        UIManager.instance.OpenUI<InterConectUI>(path: "UI/ui_inter_conect", onComplete: delegate (InterConectUI ui2)
                        {
                            interConectUI = ui2;
                            ZalvanoLoginManager.instance.LoadData(OnLoadResult);
                        });
                    }
                }, delegate
                {
                    UnityEngine.Debug.Log("OnClickBtnLoad: cancel");
                });
            });
        }
        else
        {
            ShowNeedLoginUI();
        }
    }

    private void ShowNeedLoginUI()
    {
        // Confirming starts Google login behind the connecting overlay; the second callback closes
        // the panel instead.
        UIManager.instance.OpenUI<CommonInfoUI>(path: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui)
        {
            ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_NEED_LOGIN", true), null, delegate
            {
                UIManager.instance.OpenUI<InterConectUI>(path: "UI/ui_inter_conect", onComplete: delegate (InterConectUI ui2)
                {
                    interConectUI = ui2;
                    ZalvanoLoginManager.instance.LoginFirebaseWithGoogle(OnLoginResult);
                });
            }, delegate
            {
                OnClickCloseBtn();
            });
        });
    }

    /// <summary>
    /// On success the label is refreshed through Setup. On failure the raw message is shown in the
    /// dialog.
    /// </summary>
    private void OnSaveResult(bool isSuccess, string msg)
    {
        UIManager.instance.OpenUI<CommonInfoUI>(path: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui)
        {
            if (isSuccess)
            {
                ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_SAVE_SUCCESS", false), null, null);
            }
            else
            {
                ui.Setup("OnSaveResult", $"isSuccess={isSuccess}\nmsg={msg}", null);
            }
        });
        if (interConectUI != null)
        {
            interConectUI.OnClickCloseBtn();
            interConectUI = null;
        }
        if (isSuccess)
        {
            Setup();
        }
    }

    /// <summary>
    /// On success msg carries the downloaded JSON. On failure msg carries the error text, and a
    /// null msg means no cloud save exists.
    /// </summary>
    private void OnLoadResult(bool isSuccess, string msg)
    {
        if (isSuccess)
        {
            ZalvanoPlayerData data = null;
            try
            {
                data = JsonConvert.DeserializeObject<ZalvanoPlayerData>(msg);
            }
            catch
            {
                UnityEngine.Debug.LogError("SaveDataAndQuit: Parse save text failed");
            }
            // If parsing threw or produced null, the failure branch is reused with the same msg.
            // Non-null text shows the load-failed dialog, while a null msg shows the no-save
            // dialog.
            if (data == null)
            {
                OnLoadResult(false, msg);
                return;
            }
            // Both times are taken as UTC. For example, a last load 10 hours ago gives stepUTC =
            // 10, which is below 24, so the dialog shows last load + 24h, about 14 hours from now
            // in local time.
            var stepUTC = (DateTime.UtcNow - data.GetLastLoadTime()).TotalHours;
            if (stepUTC < 24 * 1)
            {
                UnityEngine.Debug.LogError($"進行雲端讀檔後24小時內無法再次讀檔: TotalHours={stepUTC}");
                UIManager.instance.OpenUI<CommonInfoUI>(path: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui)
                {
                    var lastLoadTime = data.GetLastLoadTime();
                    var nextLoadTime = lastLoadTime + new TimeSpan(24, 0, 0);
                    ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_LOAD_COOLDOWN_TITLE", false), LocalizationManager.instance.GetString("SETTINGSUI_LOAD_COOLDOWN", true) + nextLoadTime.ToLocalTime(), null);
                    // In this branch the overlay is closed inside the dialog callback, after the
                    // cooldown dialog has been set up.
                    if (interConectUI != null)
                    {
                        interConectUI.OnClickCloseBtn();
                        interConectUI = null;
                    }
                });
            }
            else
            {
                // The timestamp is stamped before serializing, so the data later written locally
                // already carries the new load time.
                data.LastLoadTime = DateTime.UtcNow.Ticks;
                loadResultMsg = JsonConvert.SerializeObject(data);
                // The remote timestamp is saved first, and the local overwrite waits for this call
                // to report success.
                ZalvanoLoginManager.instance.SaveLastLoadTime(data.LastLoadTime, OnSaveLastLoadTimeResult);
            }
        }
        else
        {
            UIManager.instance.OpenUI<CommonInfoUI>(path: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui)
            {
                if (msg == null)
                {
                    ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_LOAD_NOSAVE", false), null, null);
                }
                else
                {
                    UnityEngine.Debug.LogError("OnLoadResult: " + msg);
                    ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_LOAD_FAILED", false), null, null);
                }
            });
            if (interConectUI != null)
            {
                interConectUI.OnClickCloseBtn();
                interConectUI = null;
            }
        }
    }

    private void OnSaveLastLoadTimeResult(bool isSuccess)
    {
        if (isSuccess)
        {
            // Receives the JSON that was stamped in OnLoadResult.
            ZalvanoPlayerData.SaveDataAndQuit(loadResultMsg);
        }
        else
        {
            UnityEngine.Debug.LogError("OnSaveLastLoadTimeResult: fail");
            // If the timestamp cannot be stored, the pending restore is discarded and the load
            // fails.
            loadResultMsg = null;
            OnLoadResult(false, "OnSaveLastLoadTimeResult: fail");
        }
    }

    private void EnableBlocker(bool enable)
    {
        // Moving imageBg to the last sibling draws it above the other children of its parent.
        // Moving it to the first sibling puts it behind them.
        if (enable)
        {
            imageBg.SetAsLastSibling();
            textNetworkConnecting.SetActive(true);
        }
        else
        {
            imageBg.SetAsFirstSibling();
            textNetworkConnecting.SetActive(false);
        }
    }
}
