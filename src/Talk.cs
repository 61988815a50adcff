using System.Collections.Generic;

/// <summary>
/// A dialogue that a piece says when it or a neighbour moves, or that closes a level. It plays once:
/// HaveTalk queues its lines for War_Panel.ShowAni and empties itself.
/// </summary>
public class Talk
{
    public List<TalkConfig> TCL = new List<TalkConfig>();

    public Talk(string ids)
    {
        foreach (string id in ids.Split('.'))
        {
            TalkConfig tc = GameConfigDataBase.GetConfigData<TalkConfig>(id);
            if (tc != null)
                TCL.Add(tc);
        }
    }

    public void HaveTalk()
    {
        if (TCL.Count == 0)
            return;
        AnimationData ad = new AnimationData();
        ad.AT = AnimationType.Talk;
        ad.TCL = TCL;
        Singleton<War_Data>.Instance.AnimationDataList.Add(ad);
        TCL = new List<TalkConfig>();
    }
}
