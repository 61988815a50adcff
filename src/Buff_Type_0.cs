/*
 * Locks a chess completely. It cannot move or jump, BeJumpATK returns -1 when another tries to
 * jump it, and BeMoveATK returns false. Every refusal except BeMoveATK shows a tip.
 */
using UIFrameWork;
using UnityEngine;

public class Buff_Type_0 : Buff
{
    public override bool CanMoveChess()
    {
        UIManager.instance.ShowTips("該棋子無法移動", 0, 0, 0, true);
        return false;
    }
    public override bool CanJumpChess(Map_Button MiddleButton)
    {
        UIManager.instance.ShowTips("該棋子無法移動", 0, 0, 0, true);
        return false;
    }
    public override int BeJumpATK()
    {
        UIManager.instance.ShowTips("該棋子無法被跨越", 0, 0, 0, true);
        return -1;
    }
    public override bool BeMoveATK()
    {
        return false;
    }
}
