/*
 * Holds the text and icon anchor references for one reward row.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingRewardUnit : MonoBehaviour {
    public Text textItemName;
    public Text textItemCount;
    public Transform itemPos;
}
