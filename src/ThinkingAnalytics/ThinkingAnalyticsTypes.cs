/*
 * Defines auto-tracked event flags that combine bitwise, and an interface supplying properties
 * built when it is called.
 */
using System;
using System.Collections.Generic;

namespace ThinkingAnalytics
{
    /// <summary>
    /// 自动采集的事件
    /// </summary>
    [Flags]
    public enum AUTO_TRACK_EVENTS
    {
        NONE = 0,
        APP_START = 1,
        APP_END = 2,
        /// <summary>
        /// Values 4 and 8 are skipped, so ALL equals 1+2+16+32, which is 51.
        /// </summary>
        APP_CRASH = 16,
        APP_INSTALL = 32,
        ALL = APP_START | APP_END | APP_CRASH | APP_INSTALL
    }

    /// <summary>
    /// 动态公共属性
    /// </summary>
    public interface IDynamicSuperProperties
    {
        Dictionary<string, object> GetDynamicSuperProperties();
    }
}
