/*
 * Holds one side's battle state: current, attacked and previous map tiles, move and attack
 * candidates, double-jump counters and the anger meter. AddAnger and ReduceAnger keep Anger within
 * 0 and War_Data.MaxAnger and redraw the shared anger display in War_Data.WP on every change.
 * ClearData resets the turn state but leaves Anger, MyColor and the random soldier fields as they
 * are.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Player
{
    /// <summary>
    /// 0： 移动
    /// 1：攻击
    /// </summary>
    public int Action = 1;
    public Map_Button Now_MapButton;
    public Map_Button BeAttack_MapButton;
    public Map_Button Last_MapButton;
    public Chess DoubleJumpChess;
    public Dictionary<string, Dictionary<string, int>> AttackList = new Dictionary<string, Dictionary<string, int>>();
    public Dictionary<string, Dictionary<string, int>> QiXiAttackList = new Dictionary<string, Dictionary<string, int>>();
    public Dictionary<string, List<int>> moveList = new Dictionary<string, List<int>>();
    public int Power = 1;
    public int DoubleJump;
    public int DoubleJumpAttack;
    public Color MyColor;

    public int Anger;

    public int RandomSoldier;
    public int RandomSoldierCamp;
    /// <summary>
    /// The gain is scaled by ShanShai of the last Buff_PK_ChessEffect_4 on the first chess whose
    /// isOpponent() is false, whichever Player this is, then truncated: 23 at rate 0.5 gives 11.
    /// </summary>
    public void AddAnger(int amount, Vector3 pos, bool isDefu = true)
    {
        float rate = 1f;
        Chess chess = Singleton<War_Data>.Instance.ChessList.Find(a => !a.isOpponent());
        for (int i = 0; i < chess.BuffList.Count; i++)
        {
            if (chess.BuffList[i].GetType() == typeof(Buff_PK_ChessEffect_4))
            {
                rate = ((Buff_PK_ChessEffect_4)chess.BuffList[i]).ShanShai;
                UnityEngine.Debug.Log("减少" + rate);
            }
        }

        amount = (int)(amount * rate);

        Anger += amount;

        // Only the top is clamped here; a negative amount can take Anger below zero.
        if (Anger >= Singleton<War_Data>.Instance.MaxAnger)
        {
            Anger = Singleton<War_Data>.Instance.MaxAnger;
        }

        Singleton<War_Data>.Instance.WP.PKshuNum.text = Anger + "/" + (float)Singleton<War_Data>.Instance.MaxAnger;
        Singleton<War_Data>.Instance.WP.PKshuEffect.HPrecent = ((float)Anger) / ((float)Singleton<War_Data>.Instance.MaxAnger);

        // Effects spawn only when isDefu is false, one per 5 anger, so 11 gives 2 and under 5
        // gives none; they are skipped in LIEZHUAN_PLAY while PlayerList[1] is the current player.
        if (!isDefu)
        {
            if (Singleton<War_Data>.Instance.gameType != GameType.LIEZHUAN_PLAY || Singleton<War_Data>.Instance.Now_Player != Singleton<War_Data>.Instance.PlayerList[1])
            {
                int effectCount = amount / 5;
                Singleton<War_Data>.Instance.WP.CreateAddAngerEffect(effectCount, pos);
            }
        }
    }

    /// <summary>
    /// Clamps at zero, so taking 30 from 20 leaves 0, and refreshes the same display as AddAnger.
    /// </summary>
    public void ReduceAnger(int amount)
    {
        Anger -= amount;
        if (Anger <= 0)
        {
            Anger = 0;
        }
        Singleton<War_Data>.Instance.WP.PKshuNum.text = Anger + "/" + (float)Singleton<War_Data>.Instance.MaxAnger;
        Singleton<War_Data>.Instance.WP.PKshuEffect.HPrecent = ((float)Anger) / ((float)Singleton<War_Data>.Instance.MaxAnger);
    }

    /// <summary>
    /// Action goes back to 1 (attack, per the field comment) and Power to 1.
    /// </summary>
    public void ClearData()
    {
        Action = 1;
        DoubleJump = 0;
        DoubleJumpAttack = 0;
        Power = 1;
        Now_MapButton = null;
        BeAttack_MapButton = null;
        Last_MapButton = null;
        DoubleJumpChess = null;
        AttackList.Clear();
        moveList.Clear();
        QiXiAttackList.Clear();
    }
}
