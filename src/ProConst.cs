/// <summary>
/// Screen names. The string value is the name, not the field name, and several differ: Main_PanelUI
/// holds "Main_Panel" and Shanhu_Panel holds "ShanhuUI". Being const, the values are copied into
/// calling code at compile time, so changing one needs every user rebuilt.
/// </summary>
public class ProConst
{

    /// 登录界面
    public const string LoginUI = "LoginUI";

    /// 登录询问界面
    public const string LoginAskUI = "LoginAskUI";

    /// 首页界面
    public const string Main_PanelUI = "Main_Panel";

    /// 会员选择界面
    public const string Answer_Select_PanelUI = "Answer_Select_Panel";

    /// 开始战斗界面
    public const string Answer_PanelUI = "Answer_Panel";


    /// 暂停
    public const string Pause_PopUp = "Pause_PopUp";

    /// 结算
    public const string GameResults_Panel = "GameResults_Panel";

    /// 设置
    public const string Setting_Panel = "Setting_Panel";


    /// 加载
    public const string LoadingUI = "LoadingUI";

    /// 隐私政策
    public const string PrivacyUI = "PrivacyUI";

    /// 必须带领登场
    public const string SixPanel = "SixPanel";
    /// 必须带领登场
    public const string FourPanel = "FourPanel";



    public const string Answer_Continue_Panel = "Answer_Continue_Panel";
    /// <summary>
    ///  体力不足购买界面
    /// </summary>
    public const string NoPower_PopUp = "NoPower_PopUp";


    /// 战争
    public const string War_Panel = "War_Panel";
    /// <summary>
    /// 猎传
    /// </summary>
    public const string LieZhuan_Panel = "LieZhuan_Panel";
    /// <summary>
    /// 布阵
    /// </summary>
    public const string BuZhen_Panel = "BuZhen_Panel";
    /// <summary>
    /// 武将数据
    /// </summary>
    public const string WuJiangData_Panel = "WuJiangData_Panel";
    /// <summary>
    /// 组合
    /// </summary>
    public const string ZuHe_Panel = "ZuHe_Panel";
    /// <summary>
    /// 农场
    /// </summary>
    public const string Mine_Panel = "Mine_Panel";
    /// <summary>
    /// 士兵数据
    /// </summary>
    public const string SoldierData_Panel = "SoldierData_Panel";
    /// <summary>
    /// 猎传结算
    /// </summary>
    public const string LieZhuanResults_Panel = "LieZhuanResults_Panel";
    /// <summary>
    /// 升级了
    /// </summary>
    public const string LevelUp_PopUp = "LevelUp_PopUp";
    /// <summary>
    /// 获取宝箱
    /// </summary>
    public const string BoxHave_PopUp = "BoxHave_PopUp";
    /// <summary>
    /// 计时界面
    /// </summary>
    public const string JiShi_Panel = "JiShi_Panel";
    /// <summary>
    /// 目的界面
    /// </summary>
    public const string Target_Panel = "Target_Panel";
    /// <summary>
    /// 开战前需要换皇上界面
    /// </summary>
    public const string MineChange_Panel = "MineChange_Panel";
    /// <summary>
    /// 胜利后抽奖界面
    /// </summary>
    public const string JiangLi_Panel = "JiangLi_Panel";
    /// <summary>
    /// 闪瞎用的
    /// </summary>
    public const string Shanhu_Panel = "ShanhuUI";

}
