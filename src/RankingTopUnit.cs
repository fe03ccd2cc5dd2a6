/*
 * Fills one row of a ranking list from a user record. Setup copies the name, score and power into
 * text fields and starts an asynchronous flag-texture load that LoadFlagImg finishes. It then
 * loads a trophy icon whose tier depends on the row index. The power text can also open a
 * description popup placed at that text's position, which OnCloseDescriptionUI later closes and
 * forgets.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingTopUnit : MonoBehaviour
{
    /// <summary>
    /// Format template; LoadTrophy fills the placeholder with a tier number from 1 to 5.
    /// </summary>
    private string ranking_icon_name = "RankingIcon/RankingIcon{0}";

    private ZalvanoLoginManager.RankingUserData rankingUser;
    private int idx;

    public Text textName;
    public Text textPoint;
    public Image imgFlag;
    public Text textPower;
    private DescriptionUI descriptionUI;

    public void Setup(int p_idx, ZalvanoLoginManager.RankingUserData p_rankingUser, string flagResoureceName)
    {
        // idx is stored before LoadTrophy runs, because both the tier choice and the label on the
        // loaded icon read it.
        idx = p_idx;
        rankingUser = p_rankingUser;

        textName.text = rankingUser.name;
        textPoint.text = rankingUser.score.ToString();
        textPower.text = rankingUser.power.ToString();

        ResourceManager.instance.Load(flagResoureceName, LoadFlagImg);

        LoadTrophy();
    }

    public void LoadTrophy()
    {
        string iconName;
        // Tiers by index: 1 or below gives tier 1, 2–10 tier 2, 11–20 tier 3, 21–50 tier 4, above
        // 50 tier 5. For example, idx 15 fails the >50 and >20 tests, passes >10 and loads tier 3.
        if (idx > 50)
        {
            iconName = string.Format(ranking_icon_name, 5);
        }
        else if (idx > 20)
        {
            iconName = string.Format(ranking_icon_name, 4);
        }
        else if (idx > 10)
        {
            iconName = string.Format(ranking_icon_name, 3);
        }
        else if (idx > 1)
        {
            iconName = string.Format(ranking_icon_name, 2);
        }
        else
        {
            iconName = string.Format(ranking_icon_name, 1);
        }

        ResourceManager.instance.Load(iconName, (obj) =>
        {
            // The loaded asset is cloned as a child of this row; passing false keeps the prefab's
            // local layout instead of its world position.
            var go = Instantiate(obj) as GameObject;
            go.transform.SetParent(transform, false);

            Text text = go.GetComponentInChildren<Text>();
            if (null != text)
            {
                // Any Text found in the icon shows the row index, so the trophy carries the rank
                // number.
                text.text = idx.ToString();
            }
        });
    }

    private void LoadFlagImg(UnityEngine.Object obj)
    {
        Texture2D tex = obj as Texture2D;
        // The sprite covers the whole texture with its pivot at the lower-left corner; the image
        // color is then set to white so the sprite shows without tint.
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
        imgFlag.sprite = sprite;
        imgFlag.color = Color.white;
    }

    #region PowerDescription

    public void OnOpenDescriptionUI()
    {
        UIManager.instance.OpenUI<DescriptionUI>("UI/ui_description", (ui) =>
        {
            descriptionUI = ui;
            descriptionUI.Setup(LocalizationManager.instance.GetString("UI_RANK_POWER_TITLE", false), LocalizationManager.instance.GetString("UI_RANK_POWER_DESC", false), textPower.transform.position);
        }, UIManager.TransferEffect.FADE, false);
    }

    public void OnCloseDescriptionUI()
    {
        // Guarded so a close without a prior open, or a second close, does nothing; clearing the
        // field makes the next close a no-op.
        if (descriptionUI != null)
        {
            descriptionUI.OnClickCloseBtn();
            descriptionUI = null;
        }
    }

    #endregion
}
