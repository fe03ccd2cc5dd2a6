/*
 * Base contract: each table builds its records in Setup from rows of column-name-to-text maps.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TableBase {
    public const string FIELD_EMPTY = "0";

    public abstract void Setup(Dictionary<string,Dictionary<string,string>> dicTableObj);
}
