/*
 * Empty component whose Awake does nothing.
 */
using UnityEngine;

public class ChangeScene : MonoBehaviour {
    #region unity functions
    void Awake() {
    }
    #endregion
}
