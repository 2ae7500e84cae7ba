/*
 * Browses the formulas the player knows. open rebuilds the make-class buttons for classes the
 * player has and selects the first one. Selecting a class rebuilds the formula buttons for known
 * formulas in it and shows the first, and clicking a formula fills the detail panel. The selected
 * class button is kept so a repeated click does nothing and the previous button is deselected.
 * Update shrinks the window while the UI zoom rate is above 1.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class GameItemFormulaViewer : MonoBehaviour
{
    /// <summary>
    /// The obj item make class btn.
    /// </summary>
    public GameItemMakeClassUI objItemMakeClassBtn;

    /// <summary>
    /// The obj item fourmula.
    /// </summary>
    public GameItemFormulaViewFormulaBtn objItemFourmulaBtn;

    /// <summary>
    /// The main frame.
    /// </summary>
    public GameObject uiMainFrame;

    /// <summary>
    /// The item formula option.
    /// </summary>
    public GameItemFormulaViewFormulaOptionUI uiItemFormulaOption;

    /// <summary>
    /// The make class group.
    /// </summary>
    public RectTransform uiMakeClassGroup;

    /// <summary>
    /// The item formula group.
    /// </summary>
    public RectTransform uiItemFormulaGroup;

    // 当前的物品打造分类按钮
    private GameItemMakeClassUI m_currentClassBtn;

    // 界面缩放倍率
    private float m_scale = 0;

    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened viewer.
    /// </summary>
    private static GameItemFormulaViewer m_instance;
    public static GameItemFormulaViewer instance 
    {
        get { return m_instance; }
    }

	// Use this for initialization
    private void Awake () 
	{
        m_instance = this;
	}

    // Update is called once per frame
    private void Update()
    {
        var scale = GameWorldManager.instance.system.ui_zoomRate;
        if (scale > 1.0f)
        {
            // With a zoom of 2, s is 0.5 and the scale becomes (0.5, 0.5, 1), with z fixed at 1.
            // m_scale starts at 0, so the first zoom above 1 always applies, and a zoom of 1 or
            // less keeps the last scale.
            var s = 1f / scale * 1.0f;
            if (m_scale != s)
            {
                m_scale = s;
                transform.localScale = new Vector3(1f, 1f, 0f) * (s) + new Vector3(0f, 0f, 1f) * (1f);
            }
        }
    }


    public void clear() 
    {
        uiItemFormulaOption.clear();

        Func.clearChildren( uiMakeClassGroup.gameObject );
        Func.clearChildren( uiItemFormulaGroup.gameObject );
    }


    public void open() 
    {
        // Buttons are only ever added, so the old ones must go before rebuilding.
        clear();

        uiMainFrame.SetActive( true );

        var mcDict = ItemMakeClassManager.instance.itemMakeClassDict;
        // Turns true once the first class button has been selected, so later buttons are not
        // auto-selected.
        bool isFirst = false;

        /// 加载并设置打造分类
        foreach( var mc in mcDict.Values ) 
        {
            if ( GameWorld.Player.haveItemFormulaClass( mc.Name ) ) 
            {
                // 创建对应按钮，设置分类名称，注册点击回调
                var btn = Instantiate( objItemMakeClassBtn ) as GameItemMakeClassUI;
                btn.set( mc.Name );
                btn.itemFormulaMaskList = null;
                btn.transform.SetParent( uiMakeClassGroup , false );

                // btn is declared inside the loop body, so each listener passes its own button.
                btn.uiBtn.onClick.AddListener( () => { onMakeClassBtnClicked( btn ); } );

                // 第一个
                if ( isFirst == false ) 
                {
                    isFirst = true;
                    // Selecting the first class right away builds its formula list without a
                    // click.
                    onMakeClassBtnClicked( btn );
                }
            }
        }
    }

    public void close() 
    {
        uiMainFrame.SetActive( false );
    }

    /// <summary>
    /// Raises the formula button clicked event.
    /// </summary>
    /// <param name="btn">Button.</param>
    public void onFormulaBtnClicked( GameItemFormulaViewFormulaBtn btn ) 
    {
        // set only adds children, so the panel is emptied before being refilled.
        uiItemFormulaOption.clear();
        uiItemFormulaOption.set( btn.formulaData );
    }

    /// <summary>
    /// Raises the make class button clicked event.
    /// </summary>
    /// <param name="btn">Button.</param>
    public void onMakeClassBtnClicked( GameItemMakeClassUI btn ) 
    {
        // Clicking the selected class again returns early and skips the rebuild.
        if ( m_currentClassBtn == btn ) 
        {
            return;
        }

        if ( m_currentClassBtn != null ) 
        {
            m_currentClassBtn.setSelect( false );
        }
        m_currentClassBtn = btn;
        m_currentClassBtn.setSelect( true );

        // 重构界面，产出物品配方按钮
        uiItemFormulaOption.clear();
        Func.clearChildren( uiItemFormulaGroup.gameObject );

        List<ItemFormulaData> fsLst;
        if ( GameItemFormulaManager.instance.itemFormulaClassDict.TryGetValue( btn.makeClass , out fsLst ) ) 
        {
            var knowFsList = GameWorld.Player.subInfo.itemFormulaList;
            bool isFirst = false;

            foreach( var it in fsLst ) 
            {
                // Only formulas whose id is in the player's known list get a button, in the order
                // the class list was loaded.
                if ( knowFsList.Contains( it.id ) ) 
                {
                    var ifBtn = Instantiate( objItemFourmulaBtn ) as GameItemFormulaViewFormulaBtn;
                    ifBtn.set( it );
                    ifBtn.transform.SetParent( uiItemFormulaGroup , false );
                    ifBtn.GetComponent<Button>().onClick.AddListener( () => { onFormulaBtnClicked( ifBtn ); } );

                    if ( isFirst == false ) 
                    {
                        isFirst = true;
                        // The first known formula is highlighted and its details are shown at
                        // once.
                        ifBtn.GetComponent<Button>().Select();
                        onFormulaBtnClicked( ifBtn );
                    }
                }
            }
        }
        else 
        {
            // An unknown class leaves the formula list and detail panel empty.
            Debug.LogWarning( "Not found ItemMakeClass Formulas! Name:" + btn.makeClass );
        }
    }
}
