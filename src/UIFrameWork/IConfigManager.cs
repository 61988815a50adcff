/*
 * Exposes app settings as a string-to-string map plus an integer maximum query.
 */
using System.Collections.Generic;

namespace UIFrameWork
{
    /// <summary>
    /// 配置文件管理器
    /// </summary>
    public interface IConfigManager
    {
        Dictionary<string, string> AppSetting { get; }

        int GetAppSettingMaxNumber();

    }
}
