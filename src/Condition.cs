/*
 * Defines battle win conditions read from config strings. Each subclass's InitInfo fills its
 * fields from the string, GetFinish checks War_Data's current state and sets isFinish, and
 * GetSureLose tells whether the goal can no longer be met. Condition_1 limits which piece Ids
 * remain and how many, Condition_2 needs listed pieces on listed tiles, and Condition_3 reads kill
 * counts from KillerDictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public abstract class Condition
{
    public List<GameObject> EffectList = new List<GameObject>();

    public bool isFinish = false;

    public string info;

    public abstract bool GetFinish();

    public abstract void InitInfo(string data);

    public abstract bool GetSureLose();
}

public class Condition_1: Condition
{//全灭
    /// <summary>
    /// Parallel lists: Remaining_List[i] is a piece Id and RemainingNum_List[i] is how many of it
    /// may remain.
    /// </summary>
    public List<int> Remaining_List = new List<int>();
    public List<int> RemainingNum_List = new List<int>();
    /// <summary>
    /// Returns true as soon as a required Id has no piece on the board and no buff can still supply
    /// one. A buff counts if it is a Buff_Value_9 whose chessId is required or a Buff_Value_15 or
    /// Buff_Value_16 whose createId is required. A Buff_Value_15 also counts when the config of its
    /// created piece has a "15" entry naming a required Id.
    /// </summary>
    public override bool GetSureLose()
    {
        for (int i = 0; i < Remaining_List.Count; i++)
        {
            //如果符合此ID的棋子数量为0
            if (Singleton<War_Data>.Instance.ChessList.FindAll(a => a.Id == Remaining_List[i]).Count == 0)
            {
                bool canWin = false;

                /*合体类BUFF*/
                for (int k = 0; k < Singleton<War_Data>.Instance.ChessList.Count; k++)
                {
                    for (int c = 0; c < Singleton<War_Data>.Instance.ChessList[k].BuffList.Count; c++)
                    {
                        if (Singleton<War_Data>.Instance.ChessList[k].BuffList[c].GetType() == typeof(Buff_Value_9))
                        {
                            if (!Remaining_List.Contains(((Buff_Value_9)Singleton<War_Data>.Instance.ChessList[k].BuffList[c]).chessId))
                            {
                                continue;
                            }
                            else
                            {
                                canWin = true;
                                // This break leaves only the buff loop. canWin stays true while
                                // the remaining pieces are scanned.
                                break;
                            }
                        }
                        else if (Singleton<War_Data>.Instance.ChessList[k].BuffList[c].GetType() == typeof(Buff_Value_15))
                        {
                            if (Remaining_List.Contains(((Buff_Value_15)Singleton<War_Data>.Instance.ChessList[k].BuffList[c]).createId))
                            {
                                canWin = true;
                                break;
                            }
                            else
                            {
                                // Reads the created piece's Value: entries are split by '|', key
                                // and data by ':', and for key 15 the part after '-' is the Id.
                                // For example, "15:4-12|3:1" yields 12.
                                ChessConfig tmpconfigc = GameConfigDataBase.GetConfigData<ChessConfig>(((Buff_Value_15)Singleton<War_Data>.Instance.ChessList[k].BuffList[c]).createId.ToString());
                                if (!string.IsNullOrEmpty(tmpconfigc.Value))
                                {
                                    string[] values = tmpconfigc.Value.Split('|');
                                    for (int d = 0; d < values.Length; d++)
                                    {
                                        string[] entry = values[d].Split(':');
                                        if (entry[0] == "15")
                                        {
                                            int endid = int.Parse(entry[1].Split('-')[1]);
                                            if (Remaining_List.Contains(endid))
                                            {
                                                canWin = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (Singleton<War_Data>.Instance.ChessList[k].BuffList[c].GetType() == typeof(Buff_Value_16))
                        {
                            if (Remaining_List.Contains(((Buff_Value_16)Singleton<War_Data>.Instance.ChessList[k].BuffList[c]).createId))
                            {
                                canWin = true;
                                break;
                            }
                        }
                    }
                }
                if (!canWin)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Finished when every piece on the board has an Id in Remaining_List and no listed Id has more
    /// pieces than its count. With data "5*2.8", at most two of Id 5 and one of Id 8 may remain,
    /// and any other Id blocks completion. An empty board counts as finished.
    /// </summary>
    public override bool GetFinish()
    {
        bool tmp = true;
        for (int i = 0; i < Singleton<War_Data>.Instance.ChessList.Count; i++)
        {
            if (Remaining_List.FindAll(a => a == Singleton<War_Data>.Instance.ChessList[i].Id).Count == 0)
            {
                tmp = false;
                break;
            }
        }

        for (int i = 0; i < Remaining_List.Count; i++)
        {
            int NUM = Singleton<War_Data>.Instance.ChessList.FindAll(a => a.Id == Remaining_List[i]).Count;
            if (NUM > RemainingNum_List[i])
            {
                tmp = false;
                break;
            }
        }
        isFinish = tmp;
        return isFinish;
    }

    /// <summary>
    /// Entries are split by '.'. "id*count" sets a count and a bare id means 1, so "3*2.7" gives
    /// Ids [3, 7] and counts [2, 1].
    /// </summary>
    public override void InitInfo(string data)
    {
        string[] RequestList = data.Split('.');
        for (int i = 0; i < RequestList.Length; i++)
        {
            if (RequestList[i].Contains("*"))
            {
                string[] thisrequirement = RequestList[i].Split('*');
                Remaining_List.Add(int.Parse(thisrequirement[0]));
                RemainingNum_List.Add(int.Parse(thisrequirement[1]));
            }
            else
            {
                Remaining_List.Add(int.Parse(RequestList[i]));
                RemainingNum_List.Add(1);
            }
        }
    }
}

public class Condition_2 : Condition
{
    /// <summary>
    /// C_Id_List holds piece Ids and W_Id_List holds tile Ids.
    /// </summary>
    public List<int> C_Id_List = new List<int>();
    public List<int> W_Id_List = new List<int>();
    public override bool GetSureLose()
    {
        return false;
    }
    /// <summary>
    /// Counts listed pieces that stand on listed tiles and compares that with how many listed
    /// pieces exist anywhere. If the two match, every such piece is on a target tile; with none on
    /// the board, both are 0. isFinish is never set back to false here.
    /// </summary>
    public override bool GetFinish()
    {
        int NUM = 0;

        for (int i = 0; i < C_Id_List.Count; i++)
        {
            for (int k = 0; k < W_Id_List.Count; k++)
            {
                Map_Button MB = Singleton<War_Data>.Instance.Map_ButtonList.Find(a => a.Id == W_Id_List[k]);
                if (MB != null)
                {
                    if (MB.HaveChess())
                    {
                        if (MB.chess.Id == C_Id_List[i])
                        {
                            NUM++;
                        }
                    }
                }
            }
        }

        int NUM1 = 0;
        for (int i = 0; i < C_Id_List.Count; i++)
        {
            NUM1 += Singleton<War_Data>.Instance.ChessList.FindAll(a => a.Id == C_Id_List[i]).Count;
        }

        if (NUM == NUM1)
        {
            isFinish = true;
        }
        return isFinish;
    }

    public override void InitInfo(string data)
    {
        string[] RequestList1 = data.Split('-');
        // len is the length between the brackets: for "(3.4)" it is 4 - 1 - 0 = 3, so the
        // substring is "3.4".
        int len = RequestList1[0].IndexOf(")") - 1 - RequestList1[0].IndexOf("(");
        string[] RequestList2 = RequestList1[0].Substring(RequestList1[0].IndexOf("(")+1,len).Split('.');
        for (int i = 0; i < RequestList2.Length; i++)
        {
            C_Id_List.Add(int.Parse(RequestList2[i]));
        }

        // The second half gives the tile Ids the same way, so "(3.4)-(10.11)" yields pieces 3 and
        // 4 and tiles 10 and 11.
        len = RequestList1[1].IndexOf(")") - 1 - RequestList1[1].IndexOf("(");
        string[] RequestList22 = RequestList1[1].Substring(RequestList1[1].IndexOf("(") + 1, len).Split('.');
        for (int i = 0; i < RequestList22.Length; i++)
        {
            W_Id_List.Add(int.Parse(RequestList22[i]));
        }
    }
}

public class Condition_3 : Condition
{
    /// <summary>
    /// Killer Id, victim Id and the number of kills needed.
    /// </summary>
    int who;
    int killwho;
    int killnum;
    public override bool GetSureLose()
    {
        return false;
    }

    public override bool GetFinish()
    {
        // Finished once who has killed killwho at least killnum times.
        if(Singleton<War_Data>.Instance.KillerDictionary.ContainsKey(who)&& Singleton<War_Data>.Instance.KillerDictionary[who].ContainsKey(killwho))
        {
            if (Singleton<War_Data>.Instance.KillerDictionary[who][killwho]>=killnum)
            {
                isFinish = true;
            }
            if (!string.IsNullOrEmpty(Singleton<War_Data>.Instance.WP.GuangKaInfo.text))
            {
                // Keeps the text before the first space and adds progress, e.g. "Goal (2/5)". This
                // happens only after at least one such kill is recorded.
                Singleton<War_Data>.Instance.WP.GuangKaInfo.text = Singleton<War_Data>.Instance.WP.GuangKaInfo.text.Split(' ')[0] + " (" + Singleton<War_Data>.Instance.KillerDictionary[who][killwho] + "/" + killnum + ")";
            }
        }
        return isFinish;
    }

    public override void InitInfo(string data)
    {
        // Format is "who-killwho^killnum", so "3-7^5" means Id 3 must kill Id 7 five times.
        string[] RequestList1 = data.Split('-');
        who = int.Parse(RequestList1[0]);

        string[] RequestList1KillNum = RequestList1[1].Split('^');
        killwho = int.Parse(RequestList1KillNum[0]);
        killnum = int.Parse(RequestList1KillNum[1]);
    }
}
