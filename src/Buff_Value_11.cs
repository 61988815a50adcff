/*
 * Kills its own chess after it has killed enough of one kind. UpdataSelf reads
 * KillerDictionary[chess.Id][chessId], and when the count reaches chessNum it calls Die(1) and
 * returns -1. Below that, any count above zero is shown on buttTips.
 */
using System;
using UIFrameWork;
using UnityEngine;

public class Buff_Value_11 : Buff
{
    public int chessId;
    public int chessNum;
    public override int UpdataSelf(bool isCanJump = true)
    {
        if (Singleton<War_Data>.Instance.KillerDictionary.ContainsKey(chess.Id))
        {
            if (Singleton<War_Data>.Instance.KillerDictionary[chess.Id].ContainsKey(chessId))
            {
                // Uses >=, so a count that skips past chessNum still triggers.
                if (Singleton<War_Data>.Instance.KillerDictionary[chess.Id][chessId] >= chessNum)
                {
                    Debug.Log("buff11杀害");
                    chess.Die(1);
                    return -1;
                }
                else if (Singleton<War_Data>.Instance.KillerDictionary[chess.Id][chessId] > 0)
                {
                    buttTips.gameObject.SetActive(true);
                    buttTipsNum.text = Singleton<War_Data>.Instance.KillerDictionary[chess.Id][chessId].ToString();
                }
            }
        }
        return 0;
    }

    public override void initBuff(string data)
    {
        string[] Datas = data.Split('^');
        // Format 'id^count'. '4^3' makes the chess die on the first UpdataSelf after its third
        // kill of Id 4.
        chessId = int.Parse(Datas[0]);
        chessNum = int.Parse(Datas[1]);
    }
}
