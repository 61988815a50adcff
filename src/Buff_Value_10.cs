/*
 * Transforms neighbours after enough kills. KillerDictionary[chess.Id][killwho] holds this chess's
 * kills of killwho. Each time AttackChess sees that count pass another multiple of killnum, it
 * queues one ChangeChess animation for the matching orthogonal neighbours, with changewho as the
 * chess to create. Between triggers, buttTips shows how far into the next multiple the count is.
 */
using System;
using System.Linq;
using UIFrameWork;
using UnityEngine;

public class Buff_Value_10 : Buff
{
    int killwho;
    int killnum;
    int changewho;
    int whocan;
    /// <summary>
    /// Triggers fired so far, compared with kills / killnum.
    /// </summary>
    int index = 0;
    public override void AttackChess(int attackid)
    {
        if (Singleton<War_Data>.Instance.KillerDictionary.ContainsKey(chess.Id))
        {
            if (Singleton<War_Data>.Instance.KillerDictionary[chess.Id].ContainsKey(killwho))
            {
                // Guards the integer division below: zero or a negative killnum acts as 1.
                if (killnum <= 0)
                {
                    killnum = 1;
                }
                Debug.Log(Singleton<War_Data>.Instance.KillerDictionary[chess.Id][killwho] + "--" + killnum);
                // With killnum 3, kills 3 give 1, so the first trigger fires while index is 0.
                // Kills 4 still give 1, so nothing fires and the tip shows 4 % 3 = 1. One trigger
                // fires per call, so several passed multiples are caught up one call at a time.
                if (index < Singleton<War_Data>.Instance.KillerDictionary[chess.Id][killwho] / killnum)
                {
                    index++;
                    Debug.Log("触发变换！！！");
                    Map_Button maper = chess.MB;
                    AnimationData a = new AnimationData();
                    a.AT = AnimationType.ChangeChess;
                    a.CreateChessId = changewho;
                    a.CreateChessBackId = whocan;
                    if (maper.UP != null && maper.UP.HaveChess())
                    {
                        // A neighbour matches when its Id is killwho and whocan is 0, or when its
                        // Id equals a non-negative whocan. A negative whocan matches no neighbour.
                        if ((maper.UP.chess.Id == killwho && whocan == 0) || (maper.UP.chess.Id == whocan && whocan >= 0))
                        {
                            a.handleMBList.Add(maper.UP);
                        }
                    }
                    if (maper.Down != null && maper.Down.HaveChess())
                    {
                        if ((maper.Down.chess.Id == killwho && whocan == 0) || (maper.Down.chess.Id == whocan && whocan >= 0))
                        {
                            a.handleMBList.Add(maper.Down);
                        }
                    }
                    if (maper.Left != null && maper.Left.HaveChess())
                    {
                        if ((maper.Left.chess.Id == killwho && whocan == 0) || (maper.Left.chess.Id == whocan && whocan >= 0))
                        {
                            a.handleMBList.Add(maper.Left);
                        }
                    }
                    if (maper.Right != null && maper.Right.HaveChess())
                    {
                        if ((maper.Right.chess.Id == killwho && whocan == 0) || (maper.Right.chess.Id == whocan && whocan >= 0))
                        {
                            a.handleMBList.Add(maper.Right);
                        }
                    }
                    Debug.Log(a.handleMBList.Count);
                    // index has already advanced, so a trigger that finds no matching neighbour is
                    // still counted.
                    if (a.handleMBList.Count > 0) {
                        Singleton<War_Data>.Instance.AnimationDataList.Add(a);
                    }
                    buttTips.gameObject.SetActive(false);
                }
                else
                {
                    if (Singleton<War_Data>.Instance.KillerDictionary[chess.Id][killwho]% killnum > 0) {
                        buttTips.gameObject.SetActive(true);
                        buttTipsNum.text = (Singleton<War_Data>.Instance.KillerDictionary[chess.Id][killwho] % killnum).ToString();
                    }
                }
            }
        }
    }

    public override void initBuff(string data)
    {
        string[] Datas = data.Split('^');
        killwho = int.Parse(Datas[0]);
        string[] killnumo = Datas[1].Split('-');
        killnum = int.Parse(killnumo[0]);
        // Format 'killwho^killnum-changewho<whocan', where '<whocan' is optional. '7^3-9' sets
        // whocan to 7, so neighbours with Id 7 are targeted for changewho 9 on every third kill of
        // a 7.
        string[] values = killnumo[1].Split('<');
        if (values.Length > 1)
        {
            changewho = int.Parse(values[0]);
            whocan = int.Parse(values[1]);
        }
        else
        {
            changewho = int.Parse(values[0]);
            whocan = killwho;
        }
    }
}
