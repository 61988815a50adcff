/*
 * When its piece dies with the configured dieType, queues a CreateChess animation that places a
 * chessId piece on the tile the dead piece stood on.
 */
using UnityEngine;
using buff;

///死亡时生成xx棋子
public class Buff_Value_9 : Buff
{
    public int chessId;
    public int dieType;
    public override void Destroy(int DieType)
    {
        if (dieType==DieType)
        {
            AnimationData ad=new AnimationData();
            ad.AT=AnimationType.CreateChess;
            ad.waitingtime=0;
            ad.handleMB=chess.MB;
            ad.CreateChessId=chessId;
            Singleton<War_Data>.Instance.AnimationDataList.Add(ad);
        }
    }

    public override void initBuff(string data)
    {
        // Format "dieType^chessId".
        string[] dataStr=data.Split('^');
        dieType=int.Parse(dataStr[0]);
        chessId=int.Parse(dataStr[1]);
    }
}
