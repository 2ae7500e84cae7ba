/*
 * Holds item formula data loaded from one package file in a lazily created singleton, indexed
 * three ways: by id, by class name to the list of formulas in that class, and by id to its class
 * name. init must run before the lookups find anything. A missing id gives null with a warning
 * from getItemFormulaData and an empty string from getItemFormulaClassName.
 */
using System.Collections.Generic;
using UnityEngine;


public class GameItemFormulaManager
{

    private static GameItemFormulaManager m_instance;
    private Dictionary<string , ItemFormulaData> m_itemFormulaDict = new Dictionary<string, ItemFormulaData>();
    private Dictionary<string , List<ItemFormulaData> > m_itemFormulaClassDict = new Dictionary<string, List<ItemFormulaData>>();
    private Dictionary<string , string> m_itemFormulaIdClassNameDict = new Dictionary<string, string>();

    private GameItemFormulaManager()
    {
    }

    public Dictionary<string, ItemFormulaData> itemFormulaDict
    {
        get { return m_itemFormulaDict; }
    }

    public Dictionary<string, List<ItemFormulaData>> itemFormulaClassDict
    {
        get { return m_itemFormulaClassDict; }
    }

    public static GameItemFormulaManager instance 
    {
        get 
        {
            if ( m_instance == null ) 
            {
                m_instance = new GameItemFormulaManager();
            }
            return m_instance;
        }
    }


    public bool init()
    {
        string path = DataPathManager.itemFormulaData + "ItemFormulaData.pkg";
        var lst = BinaryData.loadDataPkg<ItemFormulaData>( path );
        foreach( var i in lst ) 
        {
            // A repeated id replaces the earlier entry in both id dictionaries, while the class
            // list below keeps both entries, so a class list can hold a formula that a lookup by
            // id no longer returns.
            m_itemFormulaDict[ i.id ] = i;
            m_itemFormulaIdClassNameDict[ i.id ] = i.className;

            if ( itemFormulaClassDict.ContainsKey( i.className ) == false ) 
            {
                // A class's list is created the first time one of its formulas is seen and keeps
                // the package's order.
                itemFormulaClassDict[ i.className ] = new List<ItemFormulaData>();
            }

            itemFormulaClassDict[ i.className ].Add( i );
        }

        Debug.Log( "Load ItemFormula Data.[" + lst.Count + "]" );
        return true;
    }

    public ItemFormulaData getItemFormulaData( string id ) 
    {
        if ( m_itemFormulaDict.ContainsKey( id ) == false ) 
        {
            Debug.LogWarning( "Not found ItemFormulaData! ID:" + id );
            return null;
        }
        return m_itemFormulaDict[ id ];
    }

    public string getItemFormulaClassName( string id ) 
    {
        if ( m_itemFormulaIdClassNameDict.ContainsKey( id ) == false ) 
        {
            // A missing id returns an empty string and writes no log entry, unlike
            // getItemFormulaData.
            return string.Empty;
        }
        return m_itemFormulaIdClassNameDict[ id ];
    }
}
