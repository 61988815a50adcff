/*
 * Kills its own piece with Die(1) once every listed piece id has no more than its paired number of
 * pieces left on the board.
 */
using System.Collections.Generic;
using UnityEngine;
using buff;

///指定棋子组有xx个，死亡
public class Buff_Value_4 : Buff
{
    public  List<int> chessId=new List<int>();
    public List<int> chessNum=new List<int>();
    public override int UpdataSelf(bool isCanJump=true)
    {
        bool isHanged=false;
        // isHanged stays true only if every pair passes; the first pair over its limit resets it
        // and stops the loop. An empty list leaves it false and returns 0.
        for (int i = 0; i < chessId.Count; i++)
        {
            if (Singleton<War_Data>.Instance.ChessList.FindAll((a) => a.Id == chessId[i]).Count <= chessNum[i] )
            {
                isHanged=true;
            }
             else
            {
                isHanged=false;
                break;
            }
        }
        if (isHanged==true)
        {
            Debug.Log("buff4杀害");
            
                chess.Die(1);
            
            return -1;
        }
        return 0;
    }

    public override void initBuff(string data)
    {
        // Pairs are '&'-separated "id^max". For example, "7^0&9^2" dies when no id-7 pieces remain
        // and at most two id-9 pieces do.
        string[] chessData=data.Split('&');
        for (int i = 0; i < chessData.Length; i++)
        {
            string[] pair=chessData[i].Split('^');
            int ChessId=int.Parse(pair[0]);
            int ChessNum=int.Parse(pair[1]);
            chessId.Add(ChessId);
            chessNum.Add(ChessNum);
        }
    }
}
