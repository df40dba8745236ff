/*
 * Runs a tab bar made of the child Toggles in one ToggleGroup on this object. Awake registers the
 * toggles and turns them all off. Setting SelectedIndex validates the value and calls UiUpdate,
 * which turns the chosen toggle on, draws it last and refreshes the normal and pressed images. The
 * toggle-on event then comes back through OnToggleValueChanged, which raises onValueChanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SLua;

[CustomLuaClass]
[AddComponentMenu("Custom/UI/TabButton")]
public class UiTabButton : MonoBehaviour
{
    [SerializeField]
    protected Toggle[] m_toggles;
    [SerializeField]
    protected int m_selectedIndex;

    public int SelectedIndex
    {
        get
        {
            return m_selectedIndex;
        }
        set
        {
            // Setting the current index or an out-of-range one does nothing, so no update or event
            // follows.
            if (m_selectedIndex != value && CheckIndex(value))
            {
                m_selectedIndex = value;
                UiUpdate();
            }
        }
    }

    public delegate void OnValueChanged(int index);
    public OnValueChanged onValueChanged;
    private ToggleGroup m_toggleGroup;
    protected bool m_init = false;

    /// <summary>
    /// Lets the first toggle-on report even when its index already equals m_selectedIndex. Example:
    /// Start turns tab 0 on while the serialized index is 0, and onValueChanged(0) still fires.
    /// </summary>
    private bool m_firstSetValue = true;
    void Awake()
    {
        m_toggleGroup = base.gameObject.GetComponent<ToggleGroup>();
        m_toggles = base.gameObject.GetComponentsInChildren<Toggle>();
        // Switch-off is allowed while every toggle is forced off, then disabled so the group
        // always keeps one toggle on.
        m_toggleGroup.allowSwitchOff = true;
        if (m_toggles != null && m_toggles.Length > 0)
        {
            foreach (Toggle item in m_toggles)
            {
                m_toggleGroup.RegisterToggle(item);
                item.group = m_toggleGroup;
                item.isOn = false;
                item.onValueChanged.AddListener((bool isOn) => { OnToggleValueChanged(isOn); });
            }
            m_toggleGroup.allowSwitchOff = false;
            m_init = true;
        }
    }

    private void OnToggleValueChanged(bool isOn)
    {
        // Only on events count; the off event of the tab being left is ignored.
        if (isOn)
        {
            UiUpdetaTogglesGraphic();
            for (int i = 0; i < m_toggles.Length; i++)
            {
                if (m_toggles[i].isOn)
                {
                    if (m_selectedIndex != i || m_firstSetValue)
                    {
                        m_firstSetValue = false;
                        SelectedIndex = i;
                        if (onValueChanged != null)
                        {
                            onValueChanged(SelectedIndex);
                        }
                    }
                    break;
                }
            }
        }
    }

    void Start()
    {
        UiUpdate();
    }

    public virtual void UiUpdate()
    {
        if (m_init && CheckIndex(SelectedIndex, false))
        {
            Toggle toggle = GetSelecedToggle();
            toggle.isOn = true;

            // Moving it last makes it draw above its sibling tabs.
            toggle.gameObject.transform.SetAsLastSibling();
        }
        UiUpdetaTogglesGraphic();
    }

    public virtual void UiUpdetaTogglesGraphic()
    {
        //updata image
        if (m_init)
        {
            foreach (Toggle item in m_toggles)
            {
                if (item.graphic != null)
                {
                    bool isOn = item.Equals(GetSelecedToggle());

                    // Each toggle with a graphic needs at least two children: child 0 is the
                    // normal image and child 1 the pressed image.
                    Transform normalImage = item.transform.GetChild(0);
                    Transform pressedImage = item.transform.GetChild(1);
                    normalImage.gameObject.SetActive(!isOn);
                    pressedImage.gameObject.SetActive(isOn);


                    // The inactive descendants are included, so the whole graphic subtree follows
                    // the selection.
                    Transform[] trans = item.graphic.GetComponentsInChildren<Transform>(true);
                    foreach (Transform t in trans)
                    {
                        t.gameObject.SetActive(isOn);
                    }
                }
            }
        }
    }

    protected Toggle GetSelecedToggle()
    {
        return m_toggles[SelectedIndex];
    }

    protected bool CheckIndex(int index, bool needLog = true)
    {
        bool isValid = index >= 0;
        // Before Awake has run, only a non-negative index is checked; after Awake, it must also be
        // below the toggle count.
        if (m_init)
        {
            isValid = isValid && index < m_toggles.Length;
        }
        if (!isValid)
        {
            if (needLog)
            {
            }
        }
        return isValid;
    }
}
