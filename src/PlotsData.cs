/*
 * Keeps a static index of map blocks, the children of this object keyed by name, so static methods
 * called with a block ID, turned into the name by ToString, can show or hide a block and its
 * "Lock" and "Flag" children or add the unlock effect. Awake rebuilds the index, so the most
 * recently awoken PlotsData owns it. Each method ignores an ID that is not in the index.
 */
using SLua;
using System.Collections.Generic;
using UnityEngine;

[CustomLuaClassAttribute]
public class PlotsData : MonoBehaviour
{
    public static Dictionary<string, Transform> BlockData = new Dictionary<string, Transform>();
    public static Dictionary<int, List<int>> BlockBuild = new Dictionary<int, List<int>>();

    void Awake()
    {
        // Drops entries from any previous instance; when two children share a name, only the first
        // in hierarchy order is kept.
        BlockData.Clear();
        foreach (Transform item in transform)
        {
            if (BlockData.ContainsKey(item.name))
                continue;
            BlockData.Add(item.name, item);
        }
    }
    //解锁地块
    public static void UnlockBlock(int BlockId)
    {
        if (BlockData.ContainsKey(BlockId.ToString()))
        {
            // Unlocking hides the block object, the fog; LockBlock shows it again.
            BlockData[BlockId.ToString()].gameObject.SetActive(false);
        }
    }

    //锁定地块
    public static void LockBlock(int BlockId)
    {
        GameObject FogObjByUser = null;
        if (BlockData.ContainsKey(BlockId.ToString()))
        {
            FogObjByUser = BlockData[BlockId.ToString()].gameObject;
            FogObjByUser.SetActive(true);
        }
    }

    //解迷雾动画
    public static void UnlockBlockAnimation(int BlockId)
    {
        if (BlockData.ContainsKey(BlockId.ToString()))
        {
            // Each call adds another UnlockEffectControl; the block must have children "Lock" and
            // "Flag", or SetActive throws on the null Find result.
            BlockData[BlockId.ToString()].gameObject.AddComponent<UnlockEffectControl>();
            Transform Lock = BlockData[BlockId.ToString()].Find("Lock");
            Transform Flag = BlockData[BlockId.ToString()].Find("Flag");          
            Flag.gameObject.SetActive(false);
            Lock.gameObject.SetActive(false);
        }
    }

    //锁定地块显示
    public static void ShowLock(int BlockId, bool flag, int fogType = 0)
    {
        if (BlockData.ContainsKey(BlockId.ToString()))
        {
            Transform Lock = BlockData[BlockId.ToString()].Find("Lock");
            Transform Flag = BlockData[BlockId.ToString()].Find("Flag");

            // fogType 1 shows Lock when flag is true and Flag otherwise, 2 shows or hides both
            // together, and 0 or any other value shows Flag when flag is true and Lock otherwise;
            // ShowLock(7, true) shows Flag and hides Lock.
            switch (fogType)
            {
                case 1:
                    Flag.gameObject.SetActive(!flag);
                    Lock.gameObject.SetActive(flag);
                    break;

                case 2:
                    Flag.gameObject.SetActive(flag);
                    Lock.gameObject.SetActive(flag);
                    break;

                case 0:
                default:
                    Flag.gameObject.SetActive(flag);
                    Lock.gameObject.SetActive(!flag);
                    break;
            }          
        }
    }
}
