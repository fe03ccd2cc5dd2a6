/*
 * Abstract base for pooled drop objects. Subclasses implement setup with an SP amount and a pool
 * kind, the fly-to-target step and their own removal.
 */
using UnityEngine;

public abstract class CoinDropout : MonoBehaviour {
    #region const
    public const string SOUNDFX_GET_SP = "get_sp";
    #endregion

    #region public property
    public Transform coinFlyTarget;
    #endregion

    #region protected property
    protected long sp;
    /// <summary>
    /// Because this is static, one count is shared by every subclass instance.
    /// </summary>
    protected static int playSoundCounter = 0;
    #endregion

    #region public function
    public abstract void Setup(long getSP, GameObjectPoolData goData);

    public abstract void FlyToTarget();
    #endregion

    #region protected function
    protected abstract void DestroyGameObject();
    #endregion
}
