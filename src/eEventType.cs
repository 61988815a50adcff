/// <summary>
/// Event ids take implicit values from 0, so inserting or reordering members renumbers every later
/// event.
/// </summary>
public enum eEventType
{
    /// <summary>
    /// 点击操作
    /// </summary>
    TOUCH_BUTTON, 

    /// <summary>
    /// 私信了吗？
    /// </summary>
    MINE_PRIVACY,
    /// <summary>
    /// 设置面板
    /// </summary>
    SETTINGPLAYING,
    /// <summary>
    /// 停止下棋
    /// </summary>
    PAUSE_LOGIC,   
    /// <summary>
    /// 对战界面数据查询
    /// </summary>
    GAME_INFO,      
    /// <summary>
    /// pk游戏的数据
    /// </summary>
    PKGAME_INFO,
    /// <summary>
    /// 猎妖传的数据
    /// </summary>
    LIEZHUANGAME_INFO,
   
 
    /// <summary>
    /// 胜负通知，win是0，lose是1
    /// </summary>
    WIN_LOSE,       

    /// <summary>
    /// 扫荡，胜负通知，win是0，lose是1
    /// </summary>
    WIN_LOSE_SAODANG,       

    /// <summary>
    /// 更新天赋技能牌
    /// </summary>
    ON_UPDATE,     
    /// <summary>
    /// 上下阵
    /// </summary>
    SHANG_XIA_ZHEN,
    /// <summary>
    /// 布阵替换信息
    /// </summary>
    BUZHEN_TIHUAN,
    /// <summary>
    /// 技能设置被点击
    /// </summary>
    JINNENG_TOUCH,
    /// <summary>
    /// 技能不想放了 
    /// </summary>
    JINNENG_GIVEUP,
    /// <summary>
    /// 决定释放了 Event<_Position>
    /// </summary>
    JINNENG_SURE,
    /// <summary>
    /// 进去强化返回的消息
    /// </summary>
    QIANGHUA_BACK,
    /// <summary>
    /// 升级了吗？
    /// </summary>
    LEVEL_UP,
    /// <summary>
    /// 有宝箱吗？
    /// </summary>
    BOX_HAVE,
    /// <summary>
    /// Add new events after these so earlier values stay the same.
    /// </summary>
    ON_LIEZHUAN_UPDATE,
    ON_MINE_UPDATE,
    ON_TARGET,
    ON_JIANGLI,
    ON_MINE
}
