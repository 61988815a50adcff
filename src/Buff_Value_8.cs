/*
 * Blocks both moving and jumping while the board holds more than chessNum pieces, counting every
 * entry of ChessList.
 */
using UnityEngine;
using buff;
using UIFrameWork;

///场上棋子数量要小于等于x才能移动，超过x无法移动
public class Buff_Value_8 : Buff
{
    int chessNum;
    public override bool CanMoveChess()
    {
        if (Singleton<War_Data>.Instance.ChessList.Count<=chessNum)
        {
            return true;
        }
        // With chessNum 5 and six pieces on the board, both checks show this tip and return false.
        UIManager.instance.ShowTips("場上剩余"+chessNum+"只棋子方可移動");
        return false;
    }

    public override bool CanJumpChess(Map_Button MiddleButton)
    {
        if (Singleton<War_Data>.Instance.ChessList.Count<=chessNum)
        {
            return true;
        }
        UIManager.instance.ShowTips("場上剩余"+chessNum+"只棋子方可移動");
        return false;
    }

    public override void initBuff(string data)
    {
        chessNum=int.Parse(data);
    }
}
