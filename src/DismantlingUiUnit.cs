/*
 * Fills one dismantling result row. Setup shows an item's name and count and loads its icon
 * asynchronously under itemPos. SetupSp loads a crystal icon instead, puts the SP amount in the
 * name field and clears the count field.
 */
using UnityEngine;
using UnityEngine.UI;

public class DismantlingUiUnit : MonoBehaviour
{
	const string UI_ITEMICON = "ItemIcon/ui_itemicon";
    const string UI_ITEMICON_SP = "ItemIcon/crystal";

    public Text textItemName;
    public Text textItemCount;
	public Transform itemPos;

	ItemData itemData;

	public void Setup(ItemData p_itemData, int count)
	{
		itemData = p_itemData;
		textItemName.text = itemData.name;
        textItemCount.text = "x" + count.ToString ();

		ResourceManager.instance.LoadGameObject(UI_ITEMICON, (ItemIconUI icon) => {
			icon.transform.SetParent(itemPos, false);
			icon.Setup(itemData, -1, false, true);
		});
	}

    public void SetupSp(int count)
    {
        ResourceManager.instance.LoadGameObject<Transform>(UI_ITEMICON_SP, (Transform icon) => {
			icon.SetParent(itemPos, false);
		});
        textItemName.text = "x" + count.ToString();
        textItemCount.text = string.Empty;
    }
}
