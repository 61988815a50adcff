/*
 * Keeps a public ShanShai value and a Life countdown. UpdataLife removes the buff through WP once
 * Life reaches zero. GetJiNengShangHai scales ShanShai by a target's finalInjuryFree and rounds it
 * half away from zero.
 */
using System;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

public class Buff_PK_ChessEffect_4 : Buff
{
    public float ShanShai;
    float BaoJiBiLi;
    float BaoJi;
    int MoveLife;
    public override void OutChess()
    {
    }
    public override void UpdataLife()
    {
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
        // Two '|' fields: ShanShai, then Life, which is doubled. This float.Parse uses the current
        // culture.
        ShanShai = float.Parse(Datas[0]);
        Life = int.Parse(Datas[1]) * 2;
    }

    /// <summary>
    /// Example: ShanShai 10 against finalInjuryFree 0.25 gives 7.5, which rounds to 8.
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
