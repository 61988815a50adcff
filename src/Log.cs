/// <summary>
/// Server addresses, from the GAME_SERVER_URL setting; TalkingdataManager tracks only while the
/// client talks to the first.
/// </summary>
public static class Log
{
    public static string[] str_IP = { Jump.Const.Constant.ServerUrl() };
}
