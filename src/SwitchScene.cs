/*
 * Reloads the game's data tables one after another and then moves on to the next scene. The reload
 * sequence runs as a MovementEffects coroutine started from Start and waits for each table before
 * starting the next. The scene changes only after the last table, weapon, has finished. Whether
 * the player has cleared the prologue decides the destination.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class SwitchScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Timing.RunCoroutine(StartReloadl10nTable());
    }

    IEnumerator<float> StartReloadl10nTable()
    {
        // Each WaitUntilDone holds the sequence until that table's reload finishes. Area and
        // chapter use their TABLE_NAME constants, while the others pass literal names, the same
        // ones used elsewhere, such as skill and shop_violet.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<AreaTable>(AreaTable.TABLE_NAME)));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<ChapterTable>(ChapterTable.TABLE_NAME)));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<GodRealmTable>("godRealm")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<IndexDialogTable>("indexDialog")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<IndexSetTable>("indexSet")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<ItemTable>("item")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<MapTable>("map")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<MobTable>("mob")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<PartnerTable>("partner")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<RealmTable>("realm")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<SectionTable>("section")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<ShopVioletTable>("shop_violet")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<SkillTable>("skill")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<TutorialTable>("tutorial")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<WeaponTable>("weapon")));

        // A player who has not cleared the prologue goes to Battle, and everyone else goes to
        // HomeTop.
        if (!ZalvanoPlayerData.instance.isClearPrologue)
        {
            SceneManager.instance.ChangeScene("Battle");
        }
        else
        {
            SceneManager.instance.ChangeScene("HomeTop");
        }

    }
}
