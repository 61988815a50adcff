/*
 * Draws a semi-transparent-style overlay that covers this graphic's rect except for a rectangular
 * hole over TargetItem, and lets clicks through only inside that hole. Each frame Update calls
 * RefreshView, which measures the target's bounds in this transform's local space and, only when
 * they change, stores them in targetMin/targetMax and marks the graphic dirty. Unity then calls
 * OnPopulateMesh, which builds the frame around the hole from those stored corners. The raycast
 * filter reads TargetItem directly, so the click hole follows the target even before the mesh
 * catches up.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 新手引导的镂空遮罩
/// </summary>
public class GuideMask : MaskableGraphic, ICanvasRaycastFilter
{
    public bool IsRaycast = true;
    [Header("目标控件")]
    public RectTransform TargetItem;
    private Vector2 targetMin;
    private Vector2 targetMax;

    /// <summary>
    /// 检测点击
    /// </summary>
    /// <param name="screenPos">触点</param>
    /// <param name="eventCamera">摄像机</param>
    /// <returns>true为响应事件，false为不响应</returns>
    bool ICanvasRaycastFilter.IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
    {
        // With no target, inactive target, or IsRaycast off, every point counts as a hit, so the
        // whole mask blocks input.
        if (null == TargetItem)
            return true;
        
        if (!IsRaycast || !TargetItem.gameObject.activeSelf)
            return true;

        // Inverted so points inside the target are rejected and the click falls through to the
        // control underneath.
        return !RectTransformUtility.RectangleContainsScreenPoint(TargetItem, screenPos, eventCamera);
    }

    private void Update()
    {
        //简单粗暴的实时更新
        RefreshView();
    }

    /// <summary>
    /// 刷新视图
    /// </summary>
    private void RefreshView()
    {
        Vector2 min, max;
        // A missing or inactive target collapses the hole to a zero-size point at the origin, so
        // the mask covers everything.
        if (TargetItem != null && TargetItem.gameObject.activeSelf)
        {
            GetTargetMinMax(out min, out max, TargetItem);
        }
        else
        {
            min = Vector2.zero;
            max = Vector2.zero;
        }
        // Rebuilding only on change avoids regenerating the mesh every frame.
        if (targetMin != min || targetMax != max)
        {
            targetMin = min;
            targetMax = max;
            SetAllDirty();
        }
    }
    
    /// <summary>
    /// 获取目标控件的偏移信息
    /// </summary>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <param name="targetTF">目标控件</param>
    private void GetTargetMinMax(out Vector2 min, out Vector2 max, RectTransform targetTF)
    {
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform, targetTF);
        min = bounds.min;
        max = bounds.max;
    }

    /// <summary>
    /// 生成遮罩面片
    /// </summary>
    /// <param name="vh"></param>
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        Rect rect = rectTransform.rect;
        // Outer corners sit at plus or minus half the size around the local origin, matching the
        // rect when its pivot is centered; e.g. a 1000x600 rect gives (-500,300) to (500,-300).
        Vector2 v1 = new Vector2(-rect.width / 2, rect.height / 2);
        Vector2 v2 = new Vector2(rect.width / 2, rect.height / 2);
        Vector2 v3 = new Vector2(targetMin.x, targetMax.y);
        Vector2 v4 = targetMax;
        Vector2 v5 = targetMin;
        Vector2 v6 = new Vector2(targetMax.x, targetMin.y);
        Vector2 v7 = new Vector2(-rect.width / 2, -rect.height / 2);
        Vector2 v8 = new Vector2(rect.width / 2, -rect.height / 2);
        vh.AddVert(v1, color, Vector2.zero);
        vh.AddVert(v2, color, Vector2.zero);
        vh.AddVert(v3, color, Vector2.zero);
        vh.AddVert(v4, color, Vector2.zero);
        vh.AddVert(v5, color, Vector2.zero);
        vh.AddVert(v6, color, Vector2.zero);
        vh.AddVert(v7, color, Vector2.zero);
        vh.AddVert(v8, color, Vector2.zero);

        //第一个区域
        vh.AddTriangle(2, 1, 0);
        //二
        vh.AddTriangle(2, 3, 1);
        //三
        vh.AddTriangle(3, 7, 1);
        //四
        vh.AddTriangle(3, 5, 7);
        //五
        vh.AddTriangle(5, 6, 7);
        //六
        vh.AddTriangle(5, 6, 4);
        //七
        vh.AddTriangle(4, 6, 0);
        //八
        vh.AddTriangle(4, 2, 0);
    }
}
