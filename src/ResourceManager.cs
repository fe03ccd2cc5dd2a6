/*
 * Loads assets from Resources synchronously behind a persistent singleton. Load and StartLoad hand
 * the asset to the callback even when it is missing, after logging an error, so callbacks must
 * accept null. LoadGameObject instantiates a prefab and passes a component of the new object. It
 * skips the callback when the prefab is missing or the check object has been destroyed. Load and
 * LoadGameObject call back before they return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager : MonoBehaviour
{
    private static ResourceManager m_instance = null;

    #region Static Variable
    public static ResourceManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("ResourceManager").AddComponent<ResourceManager>();
            }

            return m_instance;
        }
    }
    #endregion
    #region Variable
    /// <summary>
    /// 資源都在Resources, 沒有AssetBundle要下載; 開始運作(Start)後即可讀取
    /// </summary>
    public bool IsAssetBundleManagerInitialized { get; private set; }
    #endregion
    #region MonoBehaviour
    private void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
    }

    private void Start()
    {
        IsAssetBundleManagerInitialized = true;
    }
    #endregion
    #region Method
    public void Load(string path, Action<UnityEngine.Object> cb)
    {
        UnityEngine.Object obj = Resources.Load(path);
        if (obj == null)
        {
            Debug.LogError("ResourceManager: resource not found, path=" + path);
        }
        cb(obj);
    }

    /// <summary>
    /// It is shaped as a coroutine, but the load finishes in its first step and the coroutine ends
    /// right after the callback.
    /// </summary>
    public IEnumerator<float> StartLoad<T>(string path, Action<T> cb) where T : UnityEngine.Object
    {
        T obj = Resources.Load<T>(path);
        if (obj == null)
        {
            Debug.LogError("ResourceManager: resource not found, path=" + path);
        }
        cb(obj);
        yield break;
    }

    /// <summary>
    /// 讀取prefab並產生物件, 回傳物件上的T
    /// checkGameObject: 要求讀取的物件, 已被Destroy時不回傳並刪除產生的物件
    /// </summary>
    public void LoadGameObject<T>(string path, Action<T> cb, GameObject checkGameObject = null) where T : Component
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            Debug.LogError("ResourceManager: prefab not found, path=" + path);
            return;
        }

        GameObject go = Instantiate(prefab);
        go.name = prefab.name;
        // ReferenceEquals tells "no check object" apart from one that Unity has destroyed, which
        // compares equal to null only through Unity's overloaded ==.
        if (!ReferenceEquals(checkGameObject, null) && checkGameObject == null)
        {
            Destroy(go);
            return;
        }

        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            Debug.LogError("ResourceManager: " + typeof(T).Name + " not found, path=" + path);
        }
        // When T is missing, the callback still runs, with null.
        cb(comp);
    }
    #endregion
}
