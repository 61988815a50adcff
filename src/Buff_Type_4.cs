/*
 * Overrides only BeJumpATK, which logs and returns 1 on every call.
 */
using UnityEngine;

public class Buff_Type_4 : Buff
{
    public override int BeJumpATK()
    {
        Debug.Log("桥梁");
        return 1;
    }
}
