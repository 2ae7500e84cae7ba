/*
 * Per-struct-type singleton holding tables loaded from binary files, grouped by language and then
 * by load order. load parses a file with Table, converts each row to T, and keys it by the int
 * value of T's first public field. It then appends that dictionary to the list for the given
 * language. getTbls and setTbls use the Language.Null bucket whenever one exists, and otherwise
 * MainGame's current language.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class TableDataManager<T> where T : struct
{
    private static TableDataManager<T> m_instance;
    public static TableDataManager<T> instance
    {
        get
        {
            // The instance is created on first access, one per T.
            if (m_instance == null)
            {
                m_instance = new TableDataManager<T>();
            }
            return m_instance;
        }
    }

    Dictionary<MainGame.Language, List<Dictionary<int, T>>> _languageDict = new Dictionary<MainGame.Language, List<Dictionary<int, T>>>();


    /// <summary>
    /// idx counts the non-empty loads for the chosen language; a missing language or index returns
    /// null.
    /// </summary>
    public Dictionary<int, T> getTbls(int idx = 0)
    {
        MainGame.Language language = MainGame.Language.Null;
        if (!_languageDict.ContainsKey(MainGame.Language.Null))
        {
            language = MainGame.instance.language;
        }
        if (!_languageDict.ContainsKey(language) || _languageDict[language].Count <= idx)
        {
            return null;
        }
        return _languageDict[language][idx];
    }
    /// <summary>
    /// Only an existing slot is replaced; otherwise the call does nothing.
    /// </summary>
    public void setTbls(Dictionary<int, T> tbls, int idx = 0)
    {
        MainGame.Language language = MainGame.Language.Null;
        if (!_languageDict.ContainsKey(MainGame.Language.Null))
        {
            language = MainGame.instance.language;
        }
        if (!_languageDict.ContainsKey(language) || _languageDict[language].Count <= idx)
        {
            return;
        }
        _languageDict[language][idx] = tbls;
    }

    public bool load(string filename, MainGame.Language language = MainGame.Language.Null)
    {
        TableReader reader = new TableReader(Func.readBytes(filename));
        Table table = new Table();
        if (!table.load(reader))
        {
            reader.Close();
            UnityEngine.Debug.Log("Load " + filename + "failed!");
            return false;
        }
        int size = table.Data.Count;

        Dictionary<int, T> tbls = new Dictionary<int, T>();
        for (int i = 0; i < size; i++)
        {
            T data;
            // One bad row rejects the whole file, and nothing from it is stored.
            if (!table.loadRow<T>(i, out data))
            {
                UnityEngine.Debug.LogError("tbl Data Format is Wrong! :" + filename + "/row " + i);
                reader.Close();
                return false;
            }

            FieldInfo[] fieldInfo = typeof(T).GetFields();
            // T's first public field must hold an int or the cast throws. Rows with id 0 are
            // skipped, and a repeated id keeps the later row.
            int id = (int)(fieldInfo[0].GetValue(data));
            if (id != 0)
            {
                tbls[id] = data;
            }
        }

        // An empty table is not stored, so it takes no index and later loads shift down by one.
        if (tbls.Count > 0)
        {
            if (!_languageDict.ContainsKey(language))
            {
                _languageDict[language] = new List<Dictionary<int, T>>();
            }
            _languageDict[language].Add(tbls);
        }

        reader.Close();
        UnityEngine.Debug.LogFormat("Load " + filename + " Ok. [{0}]", tbls.Count);
        return true;
    }
}
