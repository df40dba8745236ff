/*
 * Keeps a UI holder over a 3D point: each LateUpdate projects BuildPoint through Camera.main to
 * the screen, converts that to viewport coordinates and places Parent at the matching point 100
 * units in front of the UI camera. Awake creates the shared "BuildRoot" canvas under "UIROOT"
 * once, and FindParent finds or creates the named holder under it. The static isPause freezes
 * every instance, and a missing or empty holder switches the component off.
 */
using UnityEngine;
using SLua;

[CustomLuaClassAttribute]
public class UIFollow : MonoBehaviour {

    public Transform BuildPoint;

    public Camera UICamera;

    public static bool isPause = false;

    public GameObject Parent;

    private void Awake()
    {
        // Only the first instance builds BuildRoot; "UIROOT" must exist when it does.
        if (GameObject.Find("UIROOT/BuildRoot") != null) return;

        GameObject BuildRoot = new GameObject("BuildRoot");
        Canvas canvas = BuildRoot.AddComponent<Canvas>();
        BuildRoot.AddComponent<UnityEngine.UI.GraphicRaycaster>();
        BuildRoot.transform.SetParent(GameObject.Find("UIROOT").transform, false);
        BuildRoot.transform.SetAsLastSibling();
        BuildRoot.transform.localScale = Vector3.one;
        BuildRoot.transform.localPosition = Vector3.zero;
        BuildRoot.layer = 5;
        // With overrideSorting, order -10 draws this canvas under canvases with a higher sorting
        // order.
        canvas.overrideSorting = true;
        canvas.sortingOrder = -10;
    }

    void Start()
    {
        UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
    }

    void LateUpdate()
    {
        if (isPause) return;

        if(Parent == null || Parent.transform.childCount == 0)
        {
            // Stops per-frame work once the holder is gone or empty; nothing here enables it
            // again.
            enabled = false;
            return;
        }

        if (Camera.main == null) return;
        // A screen point (960, 540) on a 1920 by 1080 screen becomes viewport (0.5, 0.5), the UI
        // camera's centre.
        Vector2 tempPos = Camera.main.WorldToScreenPoint(BuildPoint.position);
        Vector3 tiltedUiPos = UICamera.ViewportToWorldPoint(new Vector3(tempPos.x / Screen.width,
                                                                tempPos.y / Screen.height,
                                                                100));
        // Writes only when CSharpUtils.EqualApproximately reports the positions differ beyond
        // 0.05.
        if (!CSharpUtils.EqualApproximately(tiltedUiPos, Parent.transform.position, 0.05f))
        {
            Parent.transform.position = tiltedUiPos;
        }
    }

    //根据上层建筑名字查找父物体
    public GameObject FindParent(string BuildName)
    {
        // "Farm" looks for "BuildRoot/Farm_uifollow"; a found or new holder also becomes Parent.
        BuildName = BuildName + "_uifollow";
        GameObject UIroot = GameObject.Find("UIROOT");
        Transform result = UIroot.transform.Find("BuildRoot/" + BuildName);

        if (result != null)
        {
            Parent = result.gameObject;
            return result.gameObject;
        }
        GameObject temp = new GameObject(BuildName);
        temp.transform.SetParent(GameObject.Find("UINode(Clone)/UIROOT").transform.Find("BuildRoot"));
        // A new holder goes last among BuildRoot's children, so it draws above earlier ones.
        temp.transform.SetAsLastSibling();
        temp.transform.localPosition = Vector3.zero;
        temp.transform.localScale = Vector3.one;
        Parent = temp;
        return temp;
    }

    public void ResetOrder()
    {
        // First sibling draws beneath the other holders under BuildRoot.
        Parent.transform.SetAsFirstSibling();
    }
}
