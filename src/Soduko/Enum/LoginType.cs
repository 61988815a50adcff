/*
 * Lists login channels, each tagged by a StringValue attribute with a short lowercase code.
 */
using System;

namespace Soduko.Enum
{
    public enum LoginType
    {
        [StringValue("wx")]
        WX,
        [StringValue("qq")]
        QQ,
        [StringValue("yk")]
        YK,
        [StringValue("ios")]
        IOS,
        [StringValue("phone")]
        PHONE
    }
}
