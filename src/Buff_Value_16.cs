/*
 * When its piece dies with DieType 0, queues one ChangeChess animation that turns every board
 * piece whose Id is changewho into createId.
 */
using UnityEngine;
using buff;
///棋子在死亡时，触发变换buff：指定棋子将变成指定棋子（仅触发当前死亡的指定棋子）
public class Buff_Value_16 : Buff
{
    public int changewho;
    public int createId;
    public override void Destroy(int DieType)
    {
        if (DieType==0)
        {
            AnimationData ad=new AnimationData();
            ad.AT= AnimationType.ChangeChess;
            ad.CreateChessId=createId;
            ad.CreateChessBackId=0;
            // Null slots in ChessList are skipped; if nothing matches, the animation is still
            // queued with an empty tile list.
            for (int i = 0; i < Singleton<War_Data>.Instance.ChessList.Count; i++)
            {
                if (Singleton<War_Data>.Instance.ChessList[i]!=null&&Singleton<War_Data>.Instance.ChessList[i].Id==changewho)
                {
                    ad.handleMBList.Add(Singleton<War_Data>.Instance.ChessList[i].MB);
                }
            }
            Singleton<War_Data>.Instance.AnimationDataList.Add(ad);
        }
    }

    public override void initBuff(string data)
    {
        // Format "changewho-createId".
        string[] dataStr=data.Split('-');
        changewho=int.Parse(dataStr[0]);
        createId=int.Parse(dataStr[1]);
    }
   
}
