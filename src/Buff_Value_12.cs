/*
 * Makes jumping some pieces cost kills. A piece whose Id is in cankill can be jumped only once
 * this chess has killed killindex pieces of killwho, as counted in KillerDictionary. Each allowed
 * jump sets the next threshold killMax kills above the current count. UpdataSelf shows progress
 * toward that threshold on buttTips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIFrameWork;
using UnityEngine;

public class Buff_Value_12 : Buff
{
    public List<int> cankill = new List<int>();
    public int killwho;
    public int killindex;
    public int killMax;

    public override bool CanJumpChess(Map_Button MiddleButton)
    {
        // Ids outside cankill skip every check and reach the final true.
        if (cankill.Contains(MiddleButton.chess.Id))
        {
            if (Singleton<War_Data>.Instance.KillerDictionary.ContainsKey(chess.Id))
            {
                if (Singleton<War_Data>.Instance.KillerDictionary[chess.Id].ContainsKey(killwho) && Singleton<War_Data>.Instance.KillerDictionary[chess.Id][killwho] >= killindex)
                {
                    // With killMax 2, reaching 2 kills lets the first gated jump pass and sets
                    // killindex to 4, so the next one needs two more kills.
                    killindex = Singleton<War_Data>.Instance.KillerDictionary[chess.Id][killwho]+killMax;
                    buttTips.gameObject.SetActive(false);
                    return true;
                }
            }
            // Reached when no kill record exists or the count is still short; the tip names both
            // pieces from their configs.
            ChessConfig killwhoConfig = GameConfigDataBase.GetConfigData<ChessConfig>(killwho.ToString());
            ChessConfig targetConfig = GameConfigDataBase.GetConfigData<ChessConfig>(MiddleButton.chess.Id.ToString());
            UIManager.instance.ShowTips("需要吞噬" + killMax + "隻【" + killwhoConfig.Name.Split('|')[0] + "】後才能吞噬【" + targetConfig.Name.Split('|')[0] + "】", 0, 0, 0, true);
            return false;
        }
        return true;
    }
    public override int UpdataSelf(bool isCanJump = true)
    {
        if (Singleton<War_Data>.Instance.KillerDictionary.ContainsKey(chess.Id))
        {
            // killindex - killMax is the kill count at the last allowed jump. With killindex 4,
            // killMax 2 and 3 kills, the tip shows 1.
            if (Singleton<War_Data>.Instance.KillerDictionary[chess.Id].ContainsKey(killwho) && Singleton<War_Data>.Instance.KillerDictionary[chess.Id][killwho] >= 0 && Singleton<War_Data>.Instance.KillerDictionary[chess.Id][killwho] > killindex - killMax)
            {
                buttTips.gameObject.SetActive(true);
                buttTipsNum.text =( (Singleton<War_Data>.Instance.KillerDictionary[chess.Id][killwho] - (killindex - killMax))).ToString();
            }
        }
        return 0;
    }
    public override void initBuff(string data)
    {
        string[] Datas = data.Split('^');
        killwho = int.Parse(Datas[0]);
        string[] killnumo = Datas[1].Split('-');
        killindex = int.Parse(killnumo[0]);
        killMax = killindex;
        // Format 'killwho^count-(id.id...)'. For '6^2-(3.8)' the second part is '(3.8)': '(' at 0
        // and ')' at 4 give length 3, and the substring '3.8' splits into cankill 3 and 8.
        // killindex and killMax both start at 2.
        int targetsize = killnumo[1].IndexOf(")") - 1 - killnumo[1].IndexOf("(");
        string[] zoushu = killnumo[1].Substring(killnumo[1].IndexOf("(") + 1, targetsize).Split('.');
        for (int i = 0; i < zoushu.Length; i++)
        {
            cankill.Add(int.Parse(zoushu[i]));
        }
    }
}
