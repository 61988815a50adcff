using UnityEngine;

namespace UIFrameWork
{
    /// <summary>
    /// UI窗体类型
    /// </summary>
    public enum UIFormType
    {
        /// <summary>
        /// 普通窗体
        /// </summary>
        Normal,

        /// <summary>
        /// 固定窗体
        /// </summary>
        Fixed,

        /// <summary>
        /// 弹出窗体
        /// </summary>
        PopUp
    }

    /// <summary>
    /// UI窗体的显示方式
    /// </summary>
    public enum UIFormShowMode
    {
        /// <summary>
        /// 普通窗体，无特殊性
        /// </summary>
        Normal,


        /// <summary>
        /// 反向切换窗体
        /// </summary>
        ReverseChange,

        /// <summary>
        /// 隐藏其它窗体
        /// </summary>
        HideOther
    }

    /// <summary>
    /// UI窗体的透明效果的类型
    /// </summary>
    public enum UIFormLucenyType
    {
        /// <summary>
        /// 完全透明
        /// </summary>
        Lucency,

        /// <summary>
        /// 半透明
        /// </summary>
        Translucence,

        /// <summary>
        /// 低透明
        /// </summary>
        ImPenetrable,

        /// <summary>
        /// 可以穿透
        /// </summary>
        Pentrate
    }
}
