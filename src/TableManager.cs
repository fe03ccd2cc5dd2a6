/*
 * Loads JSON tables from StreamingAssets and caches them by name. Each file is an object of rows,
 * and each row maps field names to string values. LoadTable deserializes the file with Json.NET,
 * lets a new T parse it through Setup, and stores it under the table name. StartLoadTable loads
 * only when the table is not cached, StartReloadTable drops and rebuilds the entry so text
 * localized during Setup is fetched again, and GetLoadedTable loads on demand. Both Start methods
 * finish their work synchronously before yielding anything, and the manager is a scene-surviving
 * singleton.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class TableManager : MonoBehaviour
{
    private static TableManager m_instance = null;

    #region Static Variable
    public static TableManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("TableManager").AddComponent<TableManager>();
            }

            return m_instance;
        }
    }
    #endregion
    #region Variable
    private Dictionary<string, TableBase> dicLoadedTable = new Dictionary<string, TableBase>();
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
    #endregion
    #region Method
    /// <summary>
    /// 讀取表格(已讀取過的不再讀取)
    /// </summary>
    public IEnumerator<float> StartLoadTable<T>(string tableName) where T : TableBase, new()
    {
        if (!dicLoadedTable.ContainsKey(tableName))
        {
            LoadTable<T>(tableName);
        }
        yield break;
    }

    /// <summary>
    /// 重新讀取表格(語系變更時, 表格內的文字重新取得)
    /// </summary>
    public IEnumerator<float> StartReloadTable<T>(string tableName) where T : TableBase, new()
    {
        // Removing the entry first means a reload whose file is missing leaves no cached table
        // under that name.
        dicLoadedTable.Remove(tableName);
        LoadTable<T>(tableName);
        yield break;
    }

    /// <summary>
    /// 取得表格, 尚未讀取時立即讀取
    /// </summary>
    public T GetLoadedTable<T>(string tableName) where T : TableBase, new()
    {
        TableBase table = null;
        // A missing entry triggers a synchronous file load here.
        if (!dicLoadedTable.TryGetValue(tableName, out table))
        {
            table = LoadTable<T>(tableName);
        }

        // If a table of another type was cached under this name, the as cast yields null instead
        // of throwing.
        return table as T;
    }

    private T LoadTable<T>(string tableName) where T : TableBase, new()
    {
        // For example, "weapon" resolves to streamingAssetsPath/weapon.json.
        string path = Path.Combine(Application.streamingAssetsPath, tableName + ".json");
        if (!File.Exists(path))
        {
            Debug.LogError("TableManager: table not found, path=" + path);
            // A missing file is logged and nothing is cached, so every later request tries the
            // file again and gets null.
            return null;
        }

        Dictionary<string, Dictionary<string, string>> dicTableObj = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path));
        T table = new T();
        table.Setup(dicTableObj);
        // Indexer assignment overwrites any entry with the same name.
        dicLoadedTable[tableName] = table;

        return table;
    }
    #endregion
}
