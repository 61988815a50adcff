/*
 * Makes being jumped depend on how many pieces are left. BeJumpATK returns 0 once the count is at
 * or below chessNum; otherwise it returns -1 with a tip. chessId 0 counts every chess in
 * ChessList, and any other id counts only pieces with that Id.
 */
using System;
using System.Linq;
using UIFrameWork;
using UnityEngine;

public class Buff_Value_1 : Buff
{
    public int chessId;
    public int chessNum;
    public override int BeJumpATK()
    {
        if (chessId == 0)
        {
            if (Singleton<War_Data>.Instance.ChessList.Count <= chessNum)
            {
                return 0;
            }
            else
            {
                UIManager.instance.ShowTips("場上剩餘" + chessNum + "只棋才能被吞噬", 0, 0, 0, true);
                return -1;
            }
        }
        else
        {
            if (Singleton<War_Data>.Instance.ChessList.FindAll((a) => { return a.Id == chessId; }).Count <= chessNum)
            {
                return 0;
            }
            else
            {
                ChessConfig chesseffect=GameConfigDataBase.GetConfigData<ChessConfig>(chessId.ToString());
                // The tip shows the part of the config name before its first '|'.
                UIManager.instance.ShowTips("場上剩餘" + chessNum + "只【"+ chesseffect.Name.Split('|')[0] + "】才能被吞噬", 0, 0, 0, true);
                return -1;
            }
        }
    }
    public override void initBuff(string data)
    {
        // Format 'id^count'. For example, with '5^2' the jump is refused while three Id 5 pieces
        // remain, and returns 0 at two.
        string[] Datas = data.Split('^');
        chessId = int.Parse(Datas[0]);
        chessNum = int.Parse(Datas[1]);
    }
}
