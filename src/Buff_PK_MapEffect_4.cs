/*
 * A teleport square. When a chess enters, InChess looks for another Map_Button carrying a
 * Buff_PK_MapEffect_4. If that square is empty, it moves the chess there, points the current
 * player's Now_MapButton at it, and queues a Transfer animation. Life counts down in UpdataLife as
 * in the other map buffs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Buff_PK_MapEffect_4 : Buff
{
    public int Direction = 1;
    public override void InChess()
    {
        // Candidates are the other squares with at least one buff, kept in Map_ButtonList order.
        List<Map_Button> targetMbs = Singleton<War_Data>.Instance.Map_ButtonList.FindAll((Map_Button a) => { return a.BuffList.Count > 0 && a != MB; });
        for (int i = 0; i < targetMbs.Count; i++)
        {
            for (int j = 0; j < targetMbs[i].BuffList.Count; j++)
            {
                Debug.Log(targetMbs[i].BuffList[j].GetType());
                if (targetMbs[i].BuffList[j].GetType() == typeof(Buff_PK_MapEffect_4))
                {
                    // Returns at the first matching square whether or not it was empty, so an
                    // occupied first match means no teleport even if a later one is free.
                    if (!targetMbs[i].HaveChess())
                    {
                        Debug.Log("传送！！！");
                        // Both links are rewritten, square to chess and chess to square, and the
                        // old square is cleared so the chess sits on only one square.
                        targetMbs[i].chess = MB.chess;
                        targetMbs[i].chess.MB = targetMbs[i];
                        MB.chess = null;
                        Singleton<War_Data>.Instance.Now_Player.Now_MapButton = targetMbs[i];
                        AnimationData ad = new AnimationData();
                        ad.AT = AnimationType.Transfer;
                        // Queued with waitingtime 0 and the target square's position as handleTo.
                        ad.waitingtime = 0;
                        ad.handleChess = targetMbs[i].chess;
                        ad.handleTo = targetMbs[i].transform.position;
                        Singleton<War_Data>.Instance.AnimationDataList.Add(ad);
                    }
                    return;
                }
            }

        }
    }
    public override void OutChess()
    {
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
        Life = int.Parse(data) * 2;
    }
}
