using System;

namespace Soduko.Enum
{
    /// <summary>
    /// Values are implicit from 0, so FUPAN is the default for an unset PrivilegeType.
    /// </summary>
    public enum PrivilegeType
    {
        FUPAN,      // 复盘
        FANBEI,     // 翻倍
        JIANCUO,    // 检错
        CHANGEWAN,  // 换玩
        OUTAD       // 点出广告
    }
}
