/*
 * Refuses moving and jumping for the carrying chess with a tip. Nothing else from the base Buff is
 * overridden.
 */
using UIFrameWork;
using UnityEngine;

public class Buff_Type_3 : Buff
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
}
