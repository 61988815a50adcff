/*
 * A map-square trap. Each time a chess enters the MB holding this buff, InChess deals one hit with
 * a crit roll, shows the number through WP.TextEffect, and kills the chess when getHP() falls to
 * zero or below. After Life calls of UpdataLife, the buff is removed from MB.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Buff_PK_MapEffect_1 : Buff
{
    float ShanShai;
    float BaoJiBiLi;
    float BaoJi;
    public override void OutChess()
    {
    }
    public override void InChess()
    {
        Debug.Log("进入");
        int shanghai = 0;
        // GetJiNengShangHai reads MB.chess directly, so it must run while the entering chess is on
        // MB.
        bool IsBao = GetJiNengShangHai(out shanghai);
        MB.chess.baseHp -= shanghai;
        Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.transform.position, IsBao, Color.red);
        if (MB.chess.getHP() <= 0)
        {
            MB.chess.Die(0);
        }
    }
    public override void UpdataLife()
    {
        Debug.Log("刷新");
        Life--;
        if (Life <= 0)
        {
            Singleton<War_Data>.Instance.WP.DestroyOneMapBuff(MB, this);
        }
    }
    public override void HaveChess()
    {

    }
    public override void initBuff(string data)
    {
        // Four '|' fields, as in the chess damage buffs, parsed with the current culture. Life is
        // doubled.
        string[] Datas = data.Split('|');
        ShanShai = float.Parse(Datas[0]);
        BaoJi = float.Parse(Datas[1]);
        BaoJiBiLi = float.Parse(Datas[2]);
        Life = int.Parse(Datas[3]) * 2;
    }

    public bool GetJiNengShangHai(out int shanghai)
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
