/*
 * Pins the carrying chess in place: move and jump requests are refused with an on-screen tip until
 * UpdataLife counts Life down to zero and WP removes the buff.
 */
using System;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

public class Buff_PK_ChessEffect_3 : Buff
{
    float ShanShai;
    float BaoJiBiLi;
    float BaoJi;
    int MoveLife;
    public bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        float Shanghai = ShanShai * (1 - MB.chess.finalInjuryFree);
        shanghai = (int)System.Math.Round(Shanghai, 0, MidpointRounding.AwayFromZero);
        float BJRate = BaoJi - MB.chess.antiStrikeRate;
        BJRate *= 100;
        if (UnityEngine.Random.Range(0, 100) < BJRate)
        {
            Shanghai *= BaoJiBiLi;
            shanghai = (int)System.Math.Round(Shanghai, 0, MidpointRounding.AwayFromZero);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Shows the tip and returns false on every call, whatever the destination.
    /// </summary>
    public override bool CanMoveChess()
    {
        UIManager.instance.ShowTips("該棋子無法移動", 0, 0, 0, true);
        return false;
    }
    /// <summary>
    /// MiddleButton is not read, so every jump is refused.
    /// </summary>
    public override bool CanJumpChess(Map_Button MiddleButton)
    {
        UIManager.instance.ShowTips("該棋子無法跳躍", 0, 0, 0, true);
        return false;
    }
    public override void UpdataLife()
    {
        Debug.Log("刷新");
        Life--;
        if (Life <= 0)
        {
            Singleton<War_Data>.Instance.WP.DestroyOneChessBuff(chess, this);
        }
    }
    public override void HaveChess()
    {

    }
    public override void initBuff(string data)
    {
        string[] Datas = data.Split('|');
        // Only the first '|' field is read, and it is doubled: '2' means four UpdataLife calls
        // before removal.
        Life = int.Parse(Datas[0]) * 2;
    }
}
