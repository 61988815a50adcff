/// <summary>
///  管理TD统计
/// </summary>
public class TalkingdataManager
{
    public static TalkingdataManager Instance
    {
        get
        {
            return _instance;
        }
    }
    /// <summary>
    /// Eagerly created single instance reached through Instance.
    /// </summary>
    private static readonly TalkingdataManager _instance = new TalkingdataManager();
    private string lastBegin = "";
    public void Event(string msg)
    {
        // Events are only sent when the base URL equals the first entry of Log.str_IP; otherwise
        // the call does nothing.
        if (Jump.Const.Constant.base_url != Log.str_IP[0])
        {
            return;
        }

        TalkingDataPlugin.TrackEvent(msg);
    }
    public void PageBegin(string msg)
    {
        if (Jump.Const.Constant.base_url != Log.str_IP[0])
        {
            return;
        }


        // Ends the previously begun page before starting the new one, so at most one page is open
        // at a time.
        if (!string.IsNullOrEmpty(lastBegin))
        {
            TalkingDataPlugin.TrackPageEnd(lastBegin);
        }
        lastBegin = msg;
        TalkingDataPlugin.TrackPageBegin(msg);
    }
    public void PageEnd(string msg)
    {
    }

}
