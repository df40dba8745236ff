/*
 * Snaps a horizontal ScrollRect to whole pages. Init caches the ScrollRect and builds a list of
 * normalized positions, one per active child. Drags, the arrow buttons and Go pick a page index
 * and set targethorizontal. Update then eases horizontalNormalizedPosition toward that target, but
 * only after SetUpdate(true) and while no drag is under way. The ScrollRect, page list, indices
 * and target are static, so every instance shares them and the latest Init decides which
 * ScrollRect is driven.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using SLua;

public class DrowTest : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public enum ArrangeType
    {
        Horizontal,
        Vertical,
    }
    static ScrollRect rect;
    private bool isDrag = false;
    /// <summary>
    /// Page i sits at i/(count-1) along the scroll, so 3 pages give 0, 0.5 and 1.
    /// </summary>
    private static List<float> pages = new List<float>();
    public System.Action<int, int> OnPageChanged;

    public float smooting = 4f;
    public static float cell_x = 950;
    public static float cell_y = 380;

    private float delay = 0.1f;
    private float startime;
    private float preX;
    private float endX;
    private LuaFunction m_callBack;
    public static float targethorizontal = 0;
    public static int nowindex = 0;
    public static ArrangeType arrangeType = ArrangeType.Horizontal;
    private bool m_update = false;
    private static int index = 0;
    private Vector3 m_pos;
    public static float vipPage = 0;

    /// <summary>
    /// Jumps with no easing by setting both the normalized position and the content offset, e.g.
    /// page 2 gives x = -950*2 = -1900. pages must already hold that page.
    /// </summary>
    public void CenterToSelected(int page)
    {
        var contentX = -cell_x * page;
        targethorizontal = pages[page];
        index = page;
        nowindex = page;
        rect.horizontalNormalizedPosition = targethorizontal;
        rect.content.localPosition = new Vector3(contentX, 0f, 0);
    }
   
    public   void Init(LuaFunction callback)
    {
        m_callBack = callback;
        rect = transform.GetComponent<ScrollRect>();
        rect.content.position = Vector3.zero;
        targethorizontal = 0;
        rect.horizontalNormalizedPosition = 0f;
        m_update = false;
        UpdatePages();
        startime = Time.time;
        Debug.LogError(vipPage);
    }

    public  void SetUpdate(bool update)
    {
        m_update = update;
    }

    /// <summary>
    /// The Lerp factor is deltaTime*smooting, about 0.067 at 60 fps, so each frame covers roughly
    /// 7% of the remaining distance.
    /// </summary>
    void Update()
    {
        if (!isDrag && pages.Count > 0 && m_update)
        {
            rect.horizontalNormalizedPosition = Mathf.Lerp(rect.horizontalNormalizedPosition, targethorizontal, Time.deltaTime * smooting);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        preX = eventData.position.x;//记录拖拽开始时的点    
        isDrag = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Passes the drag on so the content follows the pointer while isDrag holds off the easing
        // in Update.
        rect.OnDrag(eventData);
        isDrag = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        endX = eventData.position.x;//记录拖拽结束时的点    
        isDrag = false;


            // A drag must cover more than 20% of cell_x (190 px at 950) to change page; anything
            // shorter snaps back to the current index. Dragging left (endX < preX) moves to the
            // next page.
            if (System.Math.Abs(endX - preX) / cell_x > .2f) //CELL_X是一个格子的长度;//修复滑屏偶尔页面加载不出的bug ac41
            {
                if (endX < preX)
                {
                    index = Mathf.Clamp(index + 1, 0, pages.Count - 1);
                }
                else if (endX > preX)
                {
                    index = Mathf.Clamp(index - 1, 0, pages.Count - 1);
                }
            }
            targethorizontal = pages[index];
            // The callback fires only when the landing page differs from the one before the drag,
            // so nowindex is updated only after this comparison.
            if (nowindex != index && m_callBack!=null)
            {


                m_callBack.call();
            }
            nowindex = index;
    }

    public float getNowindex()
    {
        return index;
    }

    public void setVipPage(int lv)
    {
        vipPage = lv;
    }

    /// <summary>
    /// The buttons step from nowindex and keep index in step with it so the next drag starts from
    /// the same page; they do not call the callback.
    /// </summary>
    public void BtnLeftGo()
    {
        nowindex = Mathf.Clamp(nowindex - 1, 0, pages.Count - 1);
        index = nowindex;
        targethorizontal = pages[nowindex];
    }

    public void BtnRightGo()
    {
        nowindex = Mathf.Clamp(nowindex + 1, 0, pages.Count - 1);
        index = nowindex;
        targethorizontal = pages[nowindex];
    }

    /// <summary>
    /// The page is clamped into range, and the callback runs even when the page is unchanged.
    /// </summary>
    public void Go(int page)
    {
        nowindex = Mathf.Clamp(page, 0, pages.Count - 1);
        index = nowindex;
        targethorizontal = pages[nowindex];
        if(m_callBack != null)
        {
            m_callBack.call();
        }

    }

    public int GetNowIndex
    {
        get { return nowindex; }
    }

    /// <summary>
    /// Counts only active children. The list is rebuilt only when that count changed and is
    /// non-zero, so with no active children the old positions stay.
    /// </summary>
    void  UpdatePages()
    {
        var count = rect.content.childCount;
        var activeCount = 0;
        for (int i = 0; i < count; i++)
        {
            if (rect.content.GetChild(i).gameObject.activeSelf)
            {
                activeCount++;
            }
        }
        count = activeCount;
        if (pages.Count != count && count!=0)
        {
            pages.Clear();
            for (int i = 0; i < count; i++)
            {
                float nextPage = 0;
                // A single page stays at position 0, which also avoids dividing by zero.
                if (count != 1)
                {
                    nextPage = i / (float)(count - 1);
                }
                pages.Add(nextPage);
            }
        }
    }
}
