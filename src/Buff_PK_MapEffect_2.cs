/*
 * Lowers the Power of the entering chess's lord by one on every entry. The buff is removed from MB
 * once UpdataLife has counted Life down.
 */
using UnityEngine;
using UnityEngine.UI;

public class Buff_PK_MapEffect_2 : Buff
{
    public override void OutChess()
    {
    }
    public override void InChess()
    {
        Debug.Log("进入");
        MB.chess.myLord.Power--;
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
        // The whole data string is the life count, so '3' gives Life 6.
        Life = int.Parse(data) * 2;
    }
}
