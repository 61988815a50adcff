/// <summary>
/// Server addresses; the first is the production server (TalkingdataManager tracks only there).
/// </summary>
public static class Log
{
    public static string[] str_IP = { Jump.Const.Constant.ServerUrl() };
}
