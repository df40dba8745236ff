/*
 * Recycles list cells on a ScrollRect. Each entry of m_typeArray selects a template in m_Cells.
 * Reload destroys the earlier cells, computes item positions into m_cellPosDic, sizes this content
 * RectTransform and creates enough cells to fill the viewport. It then listens for scrolling. On
 * each scroll, OnValueChanged deactivates cells that left the visible span into m_freedObjectDic
 * and brings back or creates those that overlap it. Cells come from the Lua callback through
 * ObjectIndexManager when one is set, otherwise they are clones of the template.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SLua;
using System;

/// <summary>
/// A template: LuaName goes to the creation callback, and the RectTransform's size and cross-axis
/// position are copied to every cell of this type.
/// </summary>
[Serializable]
[CustomLuaClass]
[DisallowMultipleComponent]
public class UIRecycleCell
{
    public string LuaName;
    public RectTransform rectTrans;
}

public class UIRecycleScroll : MonoBehaviour
{
    public enum Direction
    {
        Horizontal,
        Vertical
    }

    public ScrollRect m_ScrollRect;
    public Direction m_direction = Direction.Vertical;
    public List<UIRecycleCell> m_Cells = new List<UIRecycleCell>();
    float m_spacing = 5;
    /// <summary>
    /// Both maps are keyed "index"+i. FreeCell and the reuse branch move an object between them, so
    /// each index sits in at most one map.
    /// </summary>
    Dictionary<string, GameObject> m_usedObjectDic = new Dictionary<string, GameObject>();
    Dictionary<string, GameObject> m_freedObjectDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// Holds three entries per item ("beginPos", "localPos", "endPos"), so Count/3 is the item
    /// count.
    /// </summary>
    Dictionary<string, float> m_cellPosDic = new Dictionary<string, float>();
    private float m_top;
    private float m_left;
    [HideInInspector]
    public int[] m_typeArray;
    RectTransform m_Rect;
    [HideInInspector]
    LuaFunction CreateCellCall;
    bool m_listening;

    /// <summary>
    /// Templates are hidden so only the placed cells show. A ScrollRect must exist in the parents,
    /// and it is locked to the one scroll axis.
    /// </summary>
    protected void Awake()
    {
        foreach (var r in m_Cells)
        {
            if (r.rectTrans == null)
            {
                continue;
            }
            r.rectTrans.gameObject.SetActive(false);
        }

        m_ScrollRect = GetComponentInParent<ScrollRect>();
        m_ScrollRect.horizontal = m_direction == Direction.Horizontal;
        m_ScrollRect.vertical = m_direction == Direction.Vertical;
        m_Rect = GetComponent<RectTransform>();
    }

    public void AddCallback(LuaFunction func)
    {
        CreateCellCall = func;
    }

    /// <summary>
    /// Table values are converted to int in iteration order and become the type list.
    /// </summary>
    public void LuaReload(LuaTable typeList)
    {
        List<int> types = new List<int>();
        foreach (LuaTable.TablePair pair in typeList)
        {
            types.Add(Convert.ToInt32(pair.value));
        }
        Reload(types.ToArray());
    }

    /// <summary>
    /// Order matters here. Reset empties m_cellPosDic before SetContentSize adds its keys again,
    /// since Dictionary.Add throws on duplicate keys. RefreshCells then reads the "localPos"
    /// entries just written.
    /// </summary>
    public void Reload(int[] typeList)
    {
        m_typeArray = typeList;
        Reset();
        SetContentSize();
        RefreshCells();

        // Only the first load adds the listener; later loads reuse it.
        if (!m_listening)
        {
            m_listening = true;
            m_ScrollRect.onValueChanged.AddListener((Vector2 data) =>{ OnValueChanged(); });
        }

    }

    //重置
    public void Reset()
    {
        // The cells of the earlier load go with it.
        foreach (GameObject cell in m_usedObjectDic.Values)
        {
            Destroy(cell);
        }
        foreach (GameObject cell in m_freedObjectDic.Values)
        {
            Destroy(cell);
        }
        m_usedObjectDic.Clear();
        m_freedObjectDic.Clear();
        m_cellPosDic.Clear();
        // Scrolls back to the start on the scroll axis only, leaving the other coordinate as it
        // was.
        if (m_direction == Direction.Horizontal)
        {
            m_Rect.anchoredPosition = new Vector2(0, m_Rect.anchoredPosition.y);
        }
        else
        {
            m_Rect.anchoredPosition = new Vector2(m_Rect.anchoredPosition.x, 0);
        }
    }

    /// <summary>
    /// The type id at that index selects a template; an id at or beyond the template count returns
    /// null.
    /// </summary>
    UIRecycleCell GetCellByType(int index)
    {
        if (m_typeArray[index] >= m_Cells.Count)
        {
            return null;
        }
        return m_Cells[m_typeArray[index]];
    }

    /// <summary>
    /// The caller must make sure index is not already in m_usedObjectDic, because Add would throw
    /// on the duplicate key.
    /// </summary>
    void CreateCell(int index)
    {
        string name = GetCellByType(index).LuaName;
        RectTransform rect = null;
        if (CreateCellCall != null)
        {
            // The Lua side receives the template name and a 1-based item index, and returns an
            // index that ObjectIndexManager resolves to a GameObject.
            var objectIndex = CreateCellCall.call(name, index + 1);
            rect = Singleton<ObjectIndexManager>.Instance.GetGameObjectByIndex(Convert.ToInt32(objectIndex)).GetComponent<RectTransform>();
        }
        if (rect == null)
        {
            rect = GameObject.Instantiate(GetCellByType(index).rectTrans);
        }

        rect.SetParent(transform, false);
        rect.sizeDelta = GetCellByType(index).rectTrans.sizeDelta;
        // Horizontal lists place x at m_left plus the stored centre; vertical lists grow downward,
        // so y is m_top minus that centre. The other axis copies the template.
        rect.localPosition = m_direction == Direction.Horizontal ? new Vector2(m_left + m_cellPosDic["localPos" + index], (GetCellByType(index).rectTrans).localPosition.y)
            : new Vector2((GetCellByType(index).rectTrans).localPosition.x, m_top - m_cellPosDic["localPos" + index]);
        rect.gameObject.SetActive(true);
        string key = "index" + index;
        m_usedObjectDic.Add(key, rect.gameObject);
    }

    void RefreshCells()
    {
        for (int i = 0; i < GetDisplayCount(); i++)
        {
            CreateCell(i);
        }
    }

    //初始化时需要生成的cell数量
    int GetDisplayCount()
    {
        // Adds template lengths until the sum reaches the viewport length, so the cell that
        // crosses the edge is counted too. With a 500 view and 200-long cells: 200, 400, 600,
        // giving 3. Spacing is not included.
        int count = 0;
        float filledLength = 0;
        Vector2 size = m_ScrollRect.GetComponent<RectTransform>().sizeDelta;
        for (int i = 0; i < m_typeArray.Length; i++)
        {
            if (filledLength < (m_direction == Direction.Horizontal ? size.x : size.y))
            {
                filledLength += m_direction == Direction.Horizontal ? GetCellByType(i).rectTrans.sizeDelta.x : GetCellByType(i).rectTrans.sizeDelta.y;
                count++;
            }
            else
            {
                break;
            }
        }
        return count;

    }

    /// <summary>
    /// The cell stays keyed by its own index, so it is only brought back for that same index.
    /// </summary>
    void FreeCell(GameObject cell, int index)
    {
        cell.SetActive(false);
        m_usedObjectDic.Remove("index" + index);
        m_freedObjectDic.Add("index" + index, cell);
    }

    // cell排列完全部后，改变大小
    void SetContentSize()
    {
        // m_Rect is this same RectTransform; only the length on the scroll axis changes.
        if (m_direction == Direction.Horizontal)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetPanelLength(), m_Rect.sizeDelta.y);
        }
        else
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(m_Rect.sizeDelta.x, GetPanelLength());
        }
    }

    //计算cell排列完全部后的大小
    float GetPanelLength()
    {
        float all_length = 0; //不使用height使用length 兼容横向
        for (int i = 0; i < m_typeArray.Length; i++)
        {
            float length = m_direction == Direction.Horizontal ?
                 GetCellByType(i).rectTrans.sizeDelta.x : GetCellByType(i).rectTrans.sizeDelta.y;
            // With 100 and 150 long cells, spacing 5 and m_top 0: item 0 gets end 5, centre 55,
            // begin 105; item 1 gets end 110, centre 185, begin 260; the total is 260. "endPos" is
            // the near edge and "beginPos" the far edge, each including the leading spacing.
            all_length = all_length + GetRowCount() * length + m_spacing;
            //beginPos记录位置在content的位置,用来和content在可视区域外的距离做比较行为动态调整 
            m_cellPosDic.Add("beginPos" + i, all_length + m_top);
            //实例化的cell创建时再content上的位置，将cell的中心点记录下来
            m_cellPosDic.Add("localPos" + i, all_length - length / 2);
            //endPos 记录位置在content的位置,用来和content在可视区域外的距离做比较行为动态调整 
            m_cellPosDic.Add("endPos" + i, all_length + m_top - length);
        }
        return all_length + m_top;
    }

    int GetRowCount()
    {
        return 1;   
    }

    void OnValueChanged()
    {
        Vector2 content_localPos = m_Rect.anchoredPosition;
        //content在可视区域外的距离
        float contentDis = m_direction == Direction.Horizontal ? -content_localPos.x : content_localPos.y;
        // contentDis is how far the content has moved past its start. The visible span is
        // [contentDis, contentDis+viewLength].
        Vector2 viewSize = m_ScrollRect.GetComponent<RectTransform>().sizeDelta;
        float viewLength = m_direction == Direction.Horizontal ? viewSize.x : viewSize.y;
        // A cell is kept while its far edge is at or past the span start and its near edge is at
        // or before the span end, so partly visible cells stay. Example: 100-long cells with
        // spacing 5, contentDis 300 and view 500 keep items 2 to 7.
        for (int i = 0; i < m_cellPosDic.Count / 3; ++i)
        {
            if (m_usedObjectDic.ContainsKey("index" + i))
            {
                GameObject cell = m_usedObjectDic["index" + i];
                if ((m_cellPosDic["beginPos" + i] >= contentDis
                                && m_cellPosDic["endPos" + i] <= viewLength + contentDis))
                {
                    continue;
                }
                FreeCell(cell, i);

            }

        }

        //create new cell
        for (int i = 0; i < m_cellPosDic.Count / 3; ++i)
        {
            //cell不在可视区域就不执行下面的逻辑
            if (((m_cellPosDic["beginPos" + i]) < contentDis
                             || (m_cellPosDic["endPos" + i]) > viewLength + contentDis))
            {
                continue;
            }
            // A freed object for the same index is reused before a new cell is created.
            if (!m_usedObjectDic.ContainsKey("index" + i))
            {
                if (!m_freedObjectDic.ContainsKey("index" + i))
                {
                    CreateCell(i);
                }
                else
                {
                    GameObject tempObject = m_freedObjectDic["index" + i];
                    tempObject.SetActive(true);
                    m_freedObjectDic.Remove("index" + i);
                    m_usedObjectDic.Add("index" + i, tempObject);

                }
            }
        }



    }
}
