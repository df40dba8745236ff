/*
 * Mirrors a UI hierarchy for right-to-left display when the device language is Arabic. At Start
 * the host's x scale is negated, and each direct child is walked recursively through ResetForm.
 * That walk flips text alignment and re-flips x scale so text under the mirrored panel reads
 * forward. IsSpecialInArab flags pick forced alignment, scale-only, pivot-only or anchor-mirroring
 * handling, and non-positive x scales are skipped, so a repeated pass does not flip a node back.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[SLua.CustomLuaClass]
public class ArabReverse : MonoBehaviour
{
    GameObject panel;
    /// <summary>
    /// Direct children captured at Start; nested nodes are reached through ResetChild, which uses
    /// its own local list.
    /// </summary>
    List<GameObject> children = new List<GameObject>();
    List<GameObject> newChildren = new List<GameObject>();
    
    /// <summary>
    /// Runs the per-node mirroring on an object added after Start; the root panel's own scale flip
    /// is not repeated here.
    /// </summary>
    public void RefreshChildren(GameObject newObj)
    {
        int language = (int)CSharpUtils.GetDeviceSysLanguage();
        // Mirroring runs only when the device language is Arabic; any other language leaves the
        // object untouched.
        if (language == (int)Language.Arabic)
        {
			ResetForm(newObj);
        }
    }

    void Start()
    {
		int language = (int)CSharpUtils.GetDeviceSysLanguage();
        if (language == (int)Language.Arabic)
		{
			// InitPanel must run first: it assigns panel, which InitChildren iterates.
			InitPanel();
			InitChildren();
			Reverse();
		}
    }

    /// <summary>
    /// 初始化父节点
    /// </summary>
    void InitPanel()
    {
        panel = gameObject;
        if (panel.GetComponent<RectTransform>() != null)
	    {
	        Vector3 scale = panel.transform.localScale;
            // Negating x mirrors the whole panel about its pivot; a plain non-UI host is not
            // flipped.
            panel.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
	    }
    }

    /// <summary>
    /// 初始化所有子节点
    /// </summary>
    void InitChildren()
    {
        foreach (Transform child in panel.transform)
        {
            children.Add(child.gameObject);
        }
    }

    /// <summary>
    /// 镜像翻转所有子入节点
    /// </summary>
    void Reverse()
    {
        foreach (GameObject obj in children)
        {
            ResetForm(obj);
        }
    }


    /// <summary>
    /// 重置节点排序及朝向
    /// </summary>
    /// <param name="gameObj"></param>
    void ResetForm(GameObject gameObj)
    {
        // A special node is processed once and then marked; a node without IsSpecialInArab is
        // processed on every call, relying on the x scale guard in ChangeScale to avoid a second
        // flip.
        if (gameObj.GetComponent<IsSpecialInArab>() != null && !gameObj.GetComponent<IsSpecialInArab>().HasMakeChange)
        {
            FormChange(gameObj);
            gameObj.GetComponent<IsSpecialInArab>().HasMakeChange = true;
        }
        else if (gameObj.GetComponent<IsSpecialInArab>() != null && gameObj.GetComponent<IsSpecialInArab>().HasMakeChange)
        {
            return;
        }
        else
        {
            FormChange(gameObj);
        }
    }

	void FormChange(GameObject gameObj)
    {
        if(gameObj.GetComponent<IsSpecialInArab>() != null && gameObj.GetComponent<IsSpecialInArab>().TextAlignForce)
        {
            // TextAlignForce also turns right alignments back to left, then the walk continues
            // into children.
            ChangeTextAlignment(gameObj, true);
            ResetChild(gameObj);
        }
        else if (gameObj.GetComponent<IsSpecialInArab>() != null && (gameObj.GetComponent<Image>() != null || gameObj.GetComponent<BoxCollider>() != null))
        {
            // A special Image or collider node is only re-flipped; its children are not visited,
            // so they keep the mirror they inherit.
            ChangeScale(gameObj);
        }
        else
        {
            // Default case: only a Text is changed; any other object is left as is and just
            // recursed into.
            ChangeTextAlignment(gameObj, false);
            ResetChild(gameObj);
        }
    }

    void ResetChild(GameObject gameObj)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in gameObj.transform)
        {
            children.Add(child.gameObject);
        }
        foreach (GameObject obj in children)
        {
            ResetForm(obj);
        }
    }

    void ChangeTextAlignment(GameObject gameObj, bool forceCHangeAlign)
    {
        Text text = gameObj.GetComponent<Text>();
        if (text != null)
        {
            // Left anchors always become right; right anchors swap only when forced, so rerunning
            // on unforced text keeps it right-aligned. Center anchors never change.
            switch (text.alignment)
            {
                case TextAnchor.UpperLeft: //左上对齐
                    text.alignment = TextAnchor.UpperRight;
                    break;
                case TextAnchor.LowerLeft: //左下对齐
                    text.alignment = TextAnchor.LowerRight;
                    break;
                case TextAnchor.MiddleLeft:// 左中对齐
                    text.alignment = TextAnchor.MiddleRight;
                    break;
                case TextAnchor.MiddleRight:
                    if (forceCHangeAlign)
                    {
                        text.alignment = TextAnchor.MiddleLeft;
                    }
                    break;
                case TextAnchor.LowerRight:
                    if (forceCHangeAlign)
                    {
                        text.alignment = TextAnchor.LowerLeft;
                    }
                    break;
                case TextAnchor.UpperRight:
                    if (forceCHangeAlign)
                    {
                        text.alignment = TextAnchor.UpperLeft;
                    }
                    break;
            }
            if (gameObj.GetComponent<IsSpecialInArab>() != null && gameObj.GetComponent<IsSpecialInArab>().ScaleDontReverse)
            {
                // ScaleDontReverse keeps the text's scale and mirrors only its pivot, for example
                // pivot x 0.2 becomes 0.8.
                ChangePosition(gameObj, gameObj.GetComponent<RectTransform>().pivot);
            }
            else
            {
                ChangeScale(gameObj);
            }
        }
    }

    void ChangeScale(GameObject gameObj)
    {
        if (gameObj.GetComponent<RectTransform>() != null) 
        {
            Vector3 rectScale = gameObj.GetComponent<RectTransform>().localScale;
            // A zero or already negative x marks a node that was flipped before, so it is left
            // alone.
            if (rectScale.x <= 0) return;

            Vector2 pivot = gameObj.GetComponent<RectTransform>().pivot;
            // The pivot is centered for the flip, then ChangePosition gets the old pivot and sets
            // its mirror; pivot x 0 becomes 0.5, then ends at 1.
            gameObj.GetComponent<RectTransform>().pivot = new Vector2(0.5f, pivot.y);

            Vector3 scale = gameObj.transform.localScale;
            gameObj.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);

            ChangePosition(gameObj, pivot);
        }
        else if (gameObj.GetComponent<Transform>() != null)
        {
            // Every GameObject has a Transform, so this covers all non-UI objects with the same
            // positive-x guard.
            if (gameObj.GetComponent<Transform>().localScale.x <= 0) return;
            Vector3 scale = gameObj.transform.localScale;
            gameObj.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
        }
    }

    void ChangePosition(GameObject gameObj,Vector2 pivot)
    {
        //图位置转变          
        if (gameObj.GetComponent<RectTransform>() != null)
        {
            //重新设置轴心
            gameObj.GetComponent<RectTransform>().pivot = new Vector2(1 - pivot.x, pivot.y);
            if (gameObj.GetComponent<IsSpecialInArab>() != null && gameObj.GetComponent<IsSpecialInArab>().PositionChange)
            {
                Vector3 vectPos = gameObj.GetComponent<RectTransform>().localPosition;
                Vector2 vectMin = gameObj.GetComponent<RectTransform>().anchorMin;
                Vector2 vectMax = gameObj.GetComponent<RectTransform>().anchorMax;
                // Each anchor x is reflected across the parent's center; anchorMin.x 0 and
                // anchorMax.x 0.3 become 1 and 0.7.
                vectMin = new Vector2(System.Math.Abs(1 - vectMin.x), vectMin.y);
                vectMax = new Vector2(System.Math.Abs(1 - vectMax.x), vectMax.y);
                // Reflection reverses their order, so they are swapped to keep min no greater than
                // max; the example ends as 0.7 and 1.
                if(vectMin.x > vectMax.x)
                {
                    float tempFloat = vectMin.x;
                    vectMin.x = vectMax.x;
                    vectMax.x = tempFloat;
                }

                //重新设置锚点
                gameObj.GetComponent<RectTransform>().anchorMin = vectMin;
                gameObj.GetComponent<RectTransform>().anchorMax = vectMax;
                //化为负数，紧贴父节点本地坐标
                gameObj.GetComponent<RectTransform>().localPosition = new Vector3(-vectPos.x, vectPos.y, vectPos.z);
            }
        }
    }
}
