/*
 * Blocks this piece from being jumped and captured until its own piece has attacked chessNum
 * pieces of chessId; chessId 0 counts any piece.
 */
using UnityEngine;
using buff;
using UIFrameWork;

public class Buff_Value_2 : Buff
{
    public  int chessId;
    public int chessNum;
    public int KillNum=0;
    public override int BeJumpATK()
    {
        // Returning 0 lets the capture go ahead. Returning -1 refuses it after showing a tip that
        // names the required piece, using the first '|' part of its configured name.
        if (KillNum>=chessNum)
        {
          return 0;  
        }
        if (chessId==0)
        {
            UIManager.instance.ShowTips("吞噬"+chessNum+"只棋才能被吞噬");
        }else
        {
          ChessConfig config=GameConfigDataBase.GetConfigData<ChessConfig>(chessId.ToString(),null);  
          UIManager.instance.ShowTips("吞噬"+chessNum+"只【"+config.Name.Split('|')[0]+"】才能被吞噬");
        }
        return -1;
    }

    public override void AttackChess(int attackid)
    {
        // Counts the attacks on pieces of chessId, or on any piece when chessId is 0.
        if (chessId==0||attackid==chessId)
        {
            KillNum++;
        }
    }

    public override void initBuff(string data)
    {
        string[] dataStr=data.Split('^');
        chessId=int.Parse(dataStr[0]);
        chessNum=int.Parse(dataStr[1]);
    }
}
