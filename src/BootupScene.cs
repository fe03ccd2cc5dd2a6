/*
 * Boots the game: once the asset bundle manager reports ready, it opens the loading UI, preloads
 * the listed battle prefabs, and then loads the data tables in a fixed sequence. The loading bar
 * is filled to 0.9 in checkpoints. Setting the loaded flag and chooses the first scene also
 * happens here. Start only polls and hands off to a MEC coroutine. StartPreloadResource runs
 * everything in order and ends by calling ChangeBattleOrHomeScene. That method reads three of the
 * tables just loaded, so it must not run earlier. While the chosen scene loads, OnLoadingSceneCB
 * maps its progress onto the last tenth of the bar.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using MovementEffects;

public class BootupScene : MonoBehaviour {
    #region public property
    /// <summary>
    /// Prefab names to load before any table. StartPreloadResource empties this list as it goes, so
    /// it is consumed by one boot.
    /// </summary>
    public List<string> listPreloadBattlePrefab = new List<string>();
    #endregion

    #region unity functions
    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine. It checks the asset bundle flag once per
    /// frame and does nothing else until it turns true.
    /// </summary>
    IEnumerator Start() {
        QualitySettings.SetQualityLevel(0);
        Application.targetFrameRate = 45;

        while (!ResourceManager.instance.IsAssetBundleManagerInitialized) {
            yield return null;
        }

        // The rest of the boot runs on the MEC Timing scheduler rather than as a Unity coroutine.
        Timing.RunCoroutine(StartPreloadResource());
    }

    #endregion

    #region private function

    private IEnumerator<float> StartPreloadResource() {
        // loading ui
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI(true)));

        int prefabCount = this.listPreloadBattlePrefab.Count;
        // One progress step, as a fraction of the bar: 90% split over prefabCount + 20 steps. With
        // 10 prefabs it is 90 / 30 * 0.01 = 0.03, and the last checkpoint, (10 + 20) * 0.03, lands
        // on 0.9. With no prefabs it is 0.045, and 20 * 0.045 also gives 0.9.
        float oneProgressValue = 90f / (20 + prefabCount) * 0.01f;

        // Each prefab is loaded and awaited before the next. Element 0 is always the current one
        // and is removed only after its load finishes. The bar does not move during this loop; the
        // prefab steps are counted into the first table checkpoint.
        while (this.listPreloadBattlePrefab.Count != 0) {
            var prefabName = this.listPreloadBattlePrefab[0];
            yield return Timing.WaitUntilDone(
                Timing.RunCoroutine(ResourceManager.instance.StartLoad<Object>(prefabName, (obj) => {
                    if (obj != null) {
                        // A loaded asset is instantiated once and destroyed at once, so no
                        // instance stays in the scene. A null result is skipped, and the name is
                        // still removed.
                        GameObject go = GameObject.Instantiate(obj) as GameObject;
                        GameObject.Destroy(go);
                    }
                })));
            this.listPreloadBattlePrefab.RemoveAt(0);
        }

        // Tables are not loaded until localization has initialized. This polls once per frame.
        while (!LocalizationManager.instance.IsInitialized) {
            yield return Timing.WaitForOneFrame;
        }

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<AreaTable>("area")));

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<QuestTable>("quest")));

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<MobGroupTable>("mob_group")));

        // Checkpoints come after each group of tables, each adding 3 steps to the prefab count.
        // The frame wait after most of them gives the bar a frame to redraw before the next group.
        SceneManager.instance.UpdateFirstUiLoadingValue((prefabCount + 3) * oneProgressValue);
        yield return Timing.WaitForOneFrame;

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<MobTable>("mob")));

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<MobStatsTable>("mob_stats")));

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<CharacterTable>("character")));

        SceneManager.instance.UpdateFirstUiLoadingValue((prefabCount + 6) * oneProgressValue);
        yield return Timing.WaitForOneFrame;

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<SkillTable>("skill")));

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<ItemTable>("item")));

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<WeaponTable>("weapon")));

        SceneManager.instance.UpdateFirstUiLoadingValue((prefabCount + 9) * oneProgressValue);
        yield return Timing.WaitForOneFrame;

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<WeaponStatTable>("weapon_stat")));

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<DropgroupTable>("dropgroup")));

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<PartnerTable>("partner")));

        SceneManager.instance.UpdateFirstUiLoadingValue((prefabCount + 12) * oneProgressValue);
        yield return Timing.WaitForOneFrame;

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<PartnerRankupTable>("partner_rankup")));

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<PartnerCollectTable>("partner_collect")));

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<OfflineRewardTable>("offline_reward")));

        SceneManager.instance.UpdateFirstUiLoadingValue((prefabCount + 15) * oneProgressValue);
        yield return Timing.WaitForOneFrame;

        yield return Timing.WaitUntilDone(
            Timing.RunCoroutine(TableManager.instance.StartLoadTable<IndexSetTable>("indexSet")));

        yield return Timing.WaitUntilDone(
           Timing.RunCoroutine(TableManager.instance.StartLoadTable<TutorialTable>("tutorial")));

        yield return Timing.WaitUntilDone(
           Timing.RunCoroutine(TableManager.instance.StartLoadTable<PlatinumTrialTable>("platinumTrial")));

        SceneManager.instance.UpdateFirstUiLoadingValue((prefabCount + 18) * oneProgressValue);

        yield return Timing.WaitUntilDone(
           Timing.RunCoroutine(TableManager.instance.StartLoadTable<RealmTable>("realm")));

        yield return Timing.WaitUntilDone(
           Timing.RunCoroutine(TableManager.instance.StartLoadTable<GodRealmTable>("godRealm")));

        yield return Timing.WaitUntilDone(
           Timing.RunCoroutine(TableManager.instance.StartLoadTable<ExchangeTable>("exchange")));

        SceneManager.instance.UpdateFirstUiLoadingValue((prefabCount + 20) * oneProgressValue);
        yield return Timing.WaitForOneFrame;

        // The table-complete flag is raised only after the last table load has been awaited. The
        // login check and the scene change follow it.
        ZalvanoPlayerData.IsloadTableComplete = true;
        ZalvanoLoginManager.instance.CheckGoogleIsLogin();

        ChangeBattleOrHomeScene();
    }

    /// <summary>
    /// for dev
    /// </summary>
    private void ChangeBattleOrHomeScene() {

        // A player who has not cleared the prologue always goes to the Battle scene. Everyone else
        // goes to HomeTop.
        if (!ZalvanoPlayerData.instance.isClearPrologue) {
            SceneManager.instance.ChangeScene("Battle", OnLoadingSceneCB);

        } else {
            int lastAreaId = ZalvanoPlayerData.instance.CurrentAreaID;
            PlatinumTrialTable platinumTable = TableManager.instance.GetLoadedTable<PlatinumTrialTable>("platinumTrial");
            RealmTable realmTable = TableManager.instance.GetLoadedTable<RealmTable>("realm");
            GodRealmTable godRealmTbale = TableManager.instance.GetLoadedTable<GodRealmTable>("godRealm");
            // The area saved as current is checked against the platinum trial, realm and god realm
            // tables. These are the tables loaded near the end of StartPreloadResource. If the
            // area belongs to any of them, the player is put back in LastAreaID with progress 0
            // before going home.
            if (platinumTable.IsPlatinumTrialArea(lastAreaId) || realmTable.IsRealmArea(lastAreaId) || godRealmTbale.IsGodRealmArea(lastAreaId)) {
                ZalvanoPlayerData.instance.CurrentAreaID = ZalvanoPlayerData.instance.LastAreaID;

                //前提:關卡進度不會紀錄在存檔
                ZalvanoPlayerData.instance.LastAreaProgress = 0;

                // 掛機返回主畫面時設定為-1 (未挑戰狀態) 
                ZalvanoPlayerData.instance.SelectRealmIdx = -1;
                // Both realm selections are reset to -1 together, so neither realm mode stays
                // selected after the return.
                ZalvanoPlayerData.instance.SelectGodRealmIdx = -1;

                Debug.Log("player leave from realm or platinum.");
            }

            SceneManager.instance.ChangeScene("HomeTop", OnLoadingSceneCB);
        }
    }


    /// <summary>
    /// Scene load progress fills the remaining 0.9–1.0 of the bar. A progress of 0.5 shows 0.9 +
    /// 0.05 = 0.95. A value of -1 leaves the bar unchanged.
    /// </summary>
    private void OnLoadingSceneCB(string sceneName, float progress, bool isDone, params object[] paramObj) {
        if (progress != -1) {
            SceneManager.instance.UpdateFirstUiLoadingValue(0.9f + (progress * 0.1f));
        }
    }

    #endregion
}
