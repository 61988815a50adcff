/// <summary>
/// 内容边距的调整方式
/// </summary>
public enum UniWebViewContentInsetAdjustmentBehavior
{
    Automatic,
    ScrollableAxes,
    Never,
    Always
}

/// <summary>
/// 工具栏的位置
/// </summary>
public enum UniWebViewToolbarPosition
{
    Top,
    Bottom
}

/// <summary>
/// 显示和隐藏时的过渡边
/// </summary>
public enum UniWebViewTransitionEdge
{
    /// <summary>
    /// None is value 0, the default for an unset transition edge.
    /// </summary>
    None,
    Top,
    Left,
    Bottom,
    Right
}
