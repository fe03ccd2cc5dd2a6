/*
 * Provides one object that persists across scene loads and holds pooled objects as its children.
 * It is created on first access, and DestroyCachedGameObject removes every child.
 */
using UnityEngine;

/// <summary>
/// 物件池: 重複使用的物件(掉落物等)放在此物件下
/// </summary>
public class GameObjectPoolManager : MonoBehaviour
{
    private static GameObjectPoolManager m_instance = null;

    #region Static Variable
    public static GameObjectPoolManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("GameObjectPoolManager").AddComponent<GameObjectPoolManager>();
            }

            return m_instance;
        }
    }
    #endregion
    #region MonoBehaviour
    private void Awake()
    {
        // A later copy destroys itself, so only the first manager stays.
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
    /// <summary>
    /// 場景切換前刪除池裡的物件
    /// </summary>
    public void DestroyCachedGameObject()
    {
        // Destroy is deferred to the end of the frame, so removing children while iterating the
        // transform does not disturb the loop.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }
    #endregion
}
