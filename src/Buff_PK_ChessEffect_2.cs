/*
 * Hurts the chess that carries it each time that chess's own Map_Button is the current player's
 * Now_MapButton, using the same damage and crit rule as the other damage buffs. Two counters can
 * end it. MoveLife drops on every such hit and removes the buff once it reaches zero while the
 * chess survives. Life drops separately in UpdataLife.
 */
using System;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

public class Buff_PK_ChessEffect_2 : Buff
{
    float ShanShai;
    float BaoJiBiLi;
    float BaoJi;
    /// <summary>
    /// Hits left before removal, read from the fifth '|' field and not doubled.
    /// </summary>
    int MoveLife;
    public override void OutChess()
    {
    }
    public override int UpdataSelf(bool isCanJump = true)
    {
        Debug.Log("执行");
        int Flag = 0;
        Map_Button MB = chess.MB;
        if (MB == Singleton<War_Data>.Instance.Now_Player.Now_MapButton)
        {
            // With MoveLife 2, the first hit leaves 1 and the second leaves 0, so the buff is
            // destroyed right after the second hit.
            MoveLife--;
            int shanghai = 0;
            bool IsBao = GetJiNengShangHai(out shanghai, MB);
            MB.chess.baseHp -= shanghai;
            Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.transform.position, IsBao, Color.red);
            // A lethal hit calls Die(0) and returns -1. The MoveLife removal is skipped on that
            // branch.
            if (MB.chess.getHP() <= 0)
            {
                MB.chess.Die(0);
                Flag -= 1;
            }
            else if (MoveLife <= 0)
            {
                Singleton<War_Data>.Instance.WP.DestroyOneChessBuff(chess, this);
            }
        }
        return Flag;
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
        // Needs five '|' fields. Life is doubled; MoveLife is taken as written.
        string[] Datas = data.Split('|');
        ShanShai = float.Parse(Datas[0], System.Globalization.CultureInfo.InvariantCulture);
        BaoJi = float.Parse(Datas[1], System.Globalization.CultureInfo.InvariantCulture);
        BaoJiBiLi = float.Parse(Datas[2], System.Globalization.CultureInfo.InvariantCulture);
        Life = int.Parse(Datas[3]) * 2;
        MoveLife = int.Parse(Datas[4]);
    }

    /// <summary>
    /// finalInjuryFree reduces the base damage. BaoJi minus antiStrikeRate, times 100, is compared
    /// with an int roll from 0 to 99, and a crit multiplies the float by BaoJiBiLi before rounding.
    /// </summary>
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
}
