/*
 * A direction square. initBuff picks a random Direction and turns the square's arrow. When a chess
 * enters, InChess copies that arrow's look onto the chess's map_buff indicator and adds a
 * Buff_Addition_1 carrying a mapped direction. OutChess, and the expiry path in UpdataLife, hide
 * the indicator and take one Buff_Addition_1 back off the chess.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Buff_PK_MapEffect_3 : Buff
{
    /// <summary>
    /// 1 until initBuff runs, then a random value from 1 to 4.
    /// </summary>
    public int Direction=1;
    public override void InChess()
    {
        if (MB != null)
        {
            if (MB.HaveChess())
            {
                // Copies colour, child rotation and sprite from buff_effect, so the indicator
                // shows this square's arrow.
                MB.chess.map_buff.gameObject.SetActive(true);
                MB.chess.map_buff.transform.GetComponent<Image>().color = buff_effect.GetComponent<Image>().color;
                MB.chess.map_buff.transform.GetChild(0).eulerAngles = buff_effect.GetChild(0).eulerAngles;
                MB.chess.map_buff.transform.GetChild(0).GetComponent<Image>().sprite = buff_effect.GetChild(0).GetComponent<Image>().sprite;
            }
        }

        // The added buff gets its chess and Direction here, but initBuff is not called on it.
        Buff_Addition_1 Extend = new Buff_Addition_1();
        Extend.chess = MB.chess;
        MB.chess.BuffList.Add(Extend);
        // Direction mapping: 1 gives Extend.Direction 3 and 0°, 2 gives 2 and 180°, 3 gives 0 and
        // 90°, 4 gives 1 and −90° on the indicator itself.
        if (Direction == 3)
        {
            Extend.Direction = 0;
            MB.chess.map_buff.transform.eulerAngles = new Vector3(0, 0, 90);
        }
        else if (Direction == 4)
        {
            Extend.Direction = 1;
            MB.chess.map_buff.transform.eulerAngles = new Vector3(0, 0, -90);
        }
        else if (Direction == 2)
        {
            Extend.Direction = 2;
            MB.chess.map_buff.transform.eulerAngles = new Vector3(0, 0, 180);
        }
        else if (Direction == 1)
        {
            Extend.Direction = 3;
            MB.chess.map_buff.transform.eulerAngles = new Vector3(0, 0, 0);
        }
    }

    public override void OutChess()
    {
        if (MB != null)
        {
            if (MB.HaveChess())
            {
                MB.chess.map_buff.gameObject.SetActive(false);
                // Removes only the first entry whose exact type is Buff_Addition_1; GetType
                // equality does not match subclasses. The break stops the loop right after the
                // list shifts.
                for (int i = 0; i < MB.chess.BuffList.Count; i++)
                {
                    if (MB.chess.BuffList[i].GetType() == typeof(Buff_Addition_1))
                    {
                        MB.chess.BuffList.Remove(MB.chess.BuffList[i]);
                        break;
                    }
                }
            }
        }

    }
    public override void UpdataLife()
    {
        Debug.Log("刷新");
        Life--;
        if (Life <= 0)
        {
            // On expiry, repeats the OutChess clean-up when a chess still stands here, then
            // removes the map buff.
            if (MB != null)
            {
                if (MB.HaveChess())
                {
                    for (int i = 0; i < MB.chess.BuffList.Count; i++)
                    {
                        if (MB.chess.BuffList[i].GetType() == typeof(Buff_Addition_1))
                        {
                            MB.chess.map_buff.gameObject.SetActive(false);
                            MB.chess.BuffList.Remove(MB.chess.BuffList[i]);
                            break;
                        }
                    }
                }
            }

            Singleton<War_Data>.Instance.WP.DestroyOneMapBuff(MB, this);
        }
    }
    public override void HaveChess()
    {

    }
    public override void initBuff(string data)
    {
        // Random.Range with ints excludes the upper bound, giving 1–4. That indexes values[0..3]:
        // 1 → 90°, 2 → −90°, 3 → 180°, 4 → 0°.
        Direction = UnityEngine.Random.Range(1, 5);
        Life = int.Parse(data) * 2;
        int[] values = new int[] { 90, -90, 180, 0 };
        buff_effect.GetChild(0).eulerAngles = new Vector3(0, 0, values[Direction - 1]);
    }
}
