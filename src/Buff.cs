/*
 * Defines the abstract base for effects attached either to a chess piece (chess) or to a map tile
 * (MB). Subclasses override only the hooks they need. Every hook here either does nothing or
 * returns a permissive default: moving and jumping are allowed, a jump attack adds 0, a move
 * attack is allowed, and the per-round update reports no change to life.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Buff基類
/// </summary>
public abstract class Buff
{
    public string Info;

    /// <summary>
    /// 所屬的棋子
    /// </summary>
    public Chess chess;

    public Transform buff_effect;

    /// <summary>
    /// 所屬的格子
    /// </summary>
    public Map_Button MB;

    public GameObject buttTips;
    public Text buttTipsNum;

    public int loop = -1;
    public int Life = 1;

    /// <summary>
    /// 棋子進入的方法
    /// </summary>
    public virtual void InChess()
    {
    }

    /// <summary>
    /// 棋子遠離方法
    /// </summary>
    public virtual void OutChess()
    {
    }

    public virtual void HaveChess()
    {
    }

    public virtual bool CanMoveChess()
    {
        // Returning true here lets a piece without a restricting buff move freely; Buff_Addition_1
        // overrides this to refuse moves against its direction.
        return true;
    }

    public virtual bool CanJumpChess(Map_Button MiddleButton)
    {
        return true;
    }

    public virtual void NearChess()
    {
    }

    public virtual int BeJumpATK()
    {
        return 0;
    }

    public virtual bool BeMoveATK()
    {
        return true;
    }

    public virtual void AttackChess(int attackid)
    {
    }

    /// <summary>
    /// 更新方法
    /// 每輪更新會調用一次
    /// </summary>
    public virtual int UpdataSelf(bool isCanJump = true)
    {
        return 0;
    }

    public virtual void UpdataLife()
    {
    }

    public virtual void Destroy(int DieType)
    {
    }

    public virtual void initBuff(string data)
    {
    }
}
