/*
 * Deals area damage around the chess that carries it. While that chess's lord is not the current
 * player, UpdataSelf checks its eight neighbouring Map_Buttons and hits a non-opponent chess
 * standing on the current player's Now_MapButton. GetJiNengShangHai turns the '|'-separated
 * settings read by initBuff into a rounded hit with a crit roll. UpdataLife counts Life down and
 * asks WP to remove the buff at zero. UpdataSelf returns the number of kills as a negative Flag.
 */
using System;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

public class Buff_PK_ChessEffect_1 : Buff
{
    /// <summary>
    /// Base damage before the target's finalInjuryFree reduction, taken from the first field in
    /// initBuff.
    /// </summary>
    float ShanShai;
    /// <summary>
    /// Multiplier applied to the already reduced damage when the crit roll succeeds.
    /// </summary>
    float BaoJiBiLi;
    /// <summary>
    /// Crit chance as a fraction. The target's antiStrikeRate is subtracted before the result is
    /// scaled to the 0–100 roll.
    /// </summary>
    float BaoJi;
    public override void OutChess()
    {
    }
    /// <summary>
    /// Returns 0, lowered by one for each neighbour that dies. With no kill, or when the carrying
    /// chess belongs to the current player, the result stays 0.
    /// </summary>
    public override int UpdataSelf(bool isCanJump = true)
    {
        int Flag = 0;
        // When Now_Player is chess.myLord, no neighbour is checked at all.
        if (chess.myLord != Singleton<War_Data>.Instance.Now_Player)
        {
            Map_Button MB = chess.MB;
            // All eight direction checks compare against the same Now_MapButton, so a neighbour is
            // hit only if it is that button and holds a chess whose isOpponent() is false. The
            // null test comes first so that a missing neighbour is skipped before its members are
            // read.
            if (MB.UP != null && MB.UP.HaveChess() && !MB.UP.chess.isOpponent() && MB.UP == Singleton<War_Data>.Instance.Now_Player.Now_MapButton)
            {
                int shanghai = 0;
                // shanghai comes back through the out parameter. IsBao is true on a crit and is
                // passed to TextEffect together with the amount.
                bool IsBao = GetJiNengShangHai(out shanghai, MB.UP);
                // Damage is taken from baseHp, but death is then judged through getHP() rather
                // than through baseHp itself.
                MB.UP.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.UP.transform.position, IsBao, Color.red);
                if (MB.UP.chess.getHP() <= 0)
                {
                    // Die(0) runs and Flag drops by one, so the returned value records this kill.
                    MB.UP.chess.Die(0);
                    Flag -= 1;
                }
            }

            // Same test, damage and death check as above, applied to the square below. The
            // remaining six directions repeat it unchanged.
            if (MB.Down != null && MB.Down.HaveChess() && !MB.Down.chess.isOpponent() && MB.Down == Singleton<War_Data>.Instance.Now_Player.Now_MapButton)
            {
                int shanghai = 0;
                bool IsBao = GetJiNengShangHai(out shanghai, MB.Down);
                MB.Down.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Down.transform.position, IsBao, Color.red);
                if (MB.Down.chess.getHP() <= 0)
                {
                    MB.Down.chess.Die(0);
                    Flag -= 1;
                }
            }

            if (MB.Left != null && MB.Left.HaveChess() && !MB.Left.chess.isOpponent() && MB.Left == Singleton<War_Data>.Instance.Now_Player.Now_MapButton)
            {
                int shanghai = 0;
                bool IsBao = GetJiNengShangHai(out shanghai, MB.Left);
                MB.Left.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Left.transform.position, IsBao, Color.red);
                if (MB.Left.chess.getHP() <= 0)
                {
                    MB.Left.chess.Die(0);
                    Flag -= 1;
                }
            }

            if (MB.Right != null && MB.Right.HaveChess() && !MB.Right.chess.isOpponent() && MB.Right == Singleton<War_Data>.Instance.Now_Player.Now_MapButton)
            {
                int shanghai = 0;
                bool IsBao = GetJiNengShangHai(out shanghai, MB.Right);
                MB.Right.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Right.transform.position, IsBao, Color.red);
                if (MB.Right.chess.getHP() <= 0)
                {
                    MB.Right.chess.Die(0);
                    Flag -= 1;
                }
            }

            // The diagonal neighbours follow the same steps as the orthogonal ones.
            if (MB.LeftUP != null && MB.LeftUP.HaveChess() && !MB.LeftUP.chess.isOpponent() && MB.LeftUP == Singleton<War_Data>.Instance.Now_Player.Now_MapButton)
            {
                int shanghai = 0;
                bool IsBao = GetJiNengShangHai(out shanghai, MB.LeftUP);
                MB.LeftUP.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.LeftUP.transform.position, IsBao, Color.red);
                if (MB.LeftUP.chess.getHP() <= 0)
                {
                    MB.LeftUP.chess.Die(0);
                    Flag -= 1;
                }
            }

            if (MB.LeftDown != null && MB.LeftDown.HaveChess() && !MB.LeftDown.chess.isOpponent() && MB.LeftDown == Singleton<War_Data>.Instance.Now_Player.Now_MapButton)
            {
                int shanghai = 0;
                bool IsBao = GetJiNengShangHai(out shanghai, MB.LeftDown);
                MB.LeftDown.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.LeftDown.transform.position, IsBao, Color.red);
                if (MB.LeftDown.chess.getHP() <= 0)
                {
                    MB.LeftDown.chess.Die(0);
                    Flag -= 1;
                }
            }

            if (MB.RightUP != null && MB.RightUP.HaveChess() && !MB.RightUP.chess.isOpponent() && MB.RightUP == Singleton<War_Data>.Instance.Now_Player.Now_MapButton)
            {
                int shanghai = 0;
                bool IsBao = GetJiNengShangHai(out shanghai, MB.RightUP);
                MB.RightUP.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.RightUP.transform.position, IsBao, Color.red);
                if (MB.RightUP.chess.getHP() <= 0)
                {
                    MB.RightUP.chess.Die(0);
                    Flag -= 1;
                }
            }

            if (MB.RightDown != null && MB.RightDown.HaveChess() && !MB.RightDown.chess.isOpponent() && MB.RightDown == Singleton<War_Data>.Instance.Now_Player.Now_MapButton)
            {
                int shanghai = 0;
                bool IsBao = GetJiNengShangHai(out shanghai, MB.RightDown);
                MB.RightDown.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.RightDown.transform.position, IsBao, Color.red);
                if (MB.RightDown.chess.getHP() <= 0)
                {
                    MB.RightDown.chess.Die(0);
                    Flag -= 1;
                }
            }
        }
        // Example: if two neighbours were hit and both died, this returns -2.
        return Flag;
    }
    /// <summary>
    /// Counts Life down by one on each call. initBuff doubled the configured value, so a setting of
    /// 3 removes the buff on the sixth call.
    /// </summary>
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
        // Expects at least four '|' fields in this order: ShanShai, BaoJi, BaoJiBiLi, Life. The
        // floats use the invariant culture, so '0.5' parses the same on any locale. A missing
        // field throws IndexOutOfRangeException and a bad number throws FormatException.
        string[] Datas = data.Split('|');
        ShanShai = float.Parse(Datas[0], System.Globalization.CultureInfo.InvariantCulture);
        BaoJi = float.Parse(Datas[1], System.Globalization.CultureInfo.InvariantCulture);
        BaoJiBiLi = float.Parse(Datas[2], System.Globalization.CultureInfo.InvariantCulture);
        Life = int.Parse(Datas[3]) * 2;
    }

    /// <summary>
    /// Worked example: ShanShai 100 with finalInjuryFree 0.2 gives 80. BaoJi 0.3 minus
    /// antiStrikeRate 0.1 gives BJRate 20. Random.Range(0, 100) returns an int from 0 to 99, so
    /// rolls 0–19 crit, a 20% chance. BaoJiBiLi 1.5 then makes 120. A BJRate of 0 or below never
    /// crits, and 100 or above always does.
    /// </summary>
    public bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        float Shanghai = ShanShai * (1 - MB.chess.finalInjuryFree);
        // Rounds half away from zero, so 2.5 becomes 3 rather than the banker's 2. The non-crit
        // value is written first so that shanghai is set on both paths.
        shanghai = (int)System.Math.Round(Shanghai, 0, MidpointRounding.AwayFromZero);
        float BJRate = BaoJi - MB.chess.antiStrikeRate;
        BJRate *= 100;
        if (UnityEngine.Random.Range(0, 100) < BJRate)
        {
            // The multiplier is applied to the unrounded float, which is then rounded again.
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
