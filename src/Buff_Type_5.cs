/*
 * Overrides only BeJumpATK, which shows a tip and returns -1 on every call.
 */
using UIFrameWork;
using UnityEngine;

public class Buff_Type_5 : Buff
{
    public override int BeJumpATK()
    {
        UIManager.instance.ShowTips("該棋子無法被吞併", 0, 0, 0, true);
        return -1;
    }
}
