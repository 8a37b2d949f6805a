using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// SOLVODEX 图层管理
/// </summary>
public static class SolvodexMLManager
{
    private static int MaxLayerCount = 2;

    private static List<SolvodexML> _layerList = new List<SolvodexML>();

    /// <summary>
    /// 创建DPN图层
    /// </summary>
    public static SolvodexML AllocLayer(int priority)
    {
        SolvodexML layer = new SolvodexML(priority);
        _layerList.Add(layer);
        UpdateLayers();
        return layer;
    }


    private static void ClearLayer(int layer)
    {
        solvodex.Composer.DpnuSetTextureEx(layer, IntPtr.Zero, 0, 1, new solvodex.solvodexRect(new Rect(0, 0, 1, 1)));
        solvodex.Composer.DpnuSetTextureEx(layer, IntPtr.Zero, 1, 1, new solvodex.solvodexRect(new Rect(0, 0, 1, 1)));
    }

    private static void UpdateLayers()
    {
        // Sorts by descending priority so the highest priority layer receives the top index,
        // MaxLayerCount.
        _layerList.Sort((a, b) =>
        {
            return -a.Priority.CompareTo(b.Priority);
        });
        // Indexes count down from MaxLayerCount; with three layers and a maximum of 2, the third
        // gets index 0 and IsValid rejects it.
        int idx = MaxLayerCount;
        for (int i = 0; i < _layerList.Count; ++i)
        {
       
            var item = _layerList[i];
            item.Index = idx;
            idx--;
        }

        // Walks the slots from the top down, clearing slots that no layer holds so stale textures
        // stop showing.
        for (int i = MaxLayerCount; i > 0; --i)
        {
            if (MaxLayerCount - i >= _layerList.Count)
            {
                //for Extras layer ,clear
                ClearLayer(i);
            }
            else
            {
				// Reads the list at the position whose layer holds slot i, so the layer
				// submitted here is the one holding that slot.
				SolvodexML layer = _layerList[MaxLayerCount - i];
                layer.Submit ();
            }
        }
    }

    /// <summary>
    /// 释放图层对象
    /// </summary>
    public static void FreeLayer(SolvodexML layer)
    {
        // Null or an empty list returns without re-sorting or resubmitting.
        if (layer == null || _layerList.Count==0)
        {
            return;
        }
        _layerList.Remove(layer);
        UpdateLayers();
    }
}
