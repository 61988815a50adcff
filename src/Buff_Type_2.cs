/*
 * Stops the chess moving and jumping, with a tip each time. BeJumpATK returns 1 on every call.
 */
using UIFrameWork;
using UnityEngine;

public class Buff_Type_2 : Buff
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
        return 1;
    }
}
