/*
 * Allows this piece to be jumped and captured only by a piece of chessId standing on the current
 * player's Last_MapButton. Otherwise it shows a tip and returns -1 to refuse.
 */
using UnityEngine;
using buff;
using UIFrameWork;

///只能被指定棋子吞噬
public class Buff_Value_6 : Buff
{
    public  int chessId;
    public override int BeJumpATK()
    {
        // A null or empty Last_MapButton counts as a refusal.
        if (Singleton<War_Data>.Instance.Now_Player.Last_MapButton!=null&&Singleton<War_Data>.Instance.Now_Player.Last_MapButton.HaveChess()&&
        Singleton<War_Data>.Instance.Now_Player.Last_MapButton.chess.Id==chessId)
        {
            return 0;
        }else
        {
            ChessConfig config=GameConfigDataBase.GetConfigData<ChessConfig>(chessId.ToString(),null);
            UIManager.instance.ShowTips("該棋子只能被【"+config.Name.Split('|')[0]+"】吞噬");
            return -1;
        }
    }

    public override void initBuff(string data)
    {
        chessId=int.Parse(data);
    }
}
