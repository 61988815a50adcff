/*
 * Makes a jump over a chessId piece backfire: the jumping piece plays an attack animation in
 * place, dies with Die(0), and the jump is refused.
 */
using UnityEngine;
using buff;
using Excel;

///越过指定棋子时，指定棋子会被杀死
public class Buff_Value_5 : Buff
{
    public int chessId;
    public override bool CanJumpChess(Map_Button MiddleButton)
    {
        // A null middle tile, or one holding any other piece, allows the jump.
        if (MiddleButton!=null)
        {
            if (MiddleButton.HaveChess()&&MiddleButton.chess.Id==chessId)
            {
                //播动画！
                AnimationData ad=new AnimationData();
                ad.AT= AnimationType.Attack;
                ad.waitingtime=0;
                ad.handleChess=this.chess;
                ad.handleTo=this.chess.transform.position;
                Singleton<War_Data>.Instance.AnimationDataList.Add(ad);
                 
                chess.Die(0);
                Debug.Log("------反噬");
                return false;
            }
        }
        
        return true;
    }
    public override void initBuff(string data)
    {
       chessId=int.Parse(data);
    }
}
