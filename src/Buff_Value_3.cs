/*
 * Lets the moving piece move or jump only when a piece of chessId sits directly above, below, left
 * or right of either the tile it leaves (Last_MapButton) or the tile it targets (Now_MapButton).
 * CanMoveChess and CanJumpChess run the same eight neighbour checks. On failure, both show the
 * same tip built from the configured name of chessId.
 */
using UnityEngine;
using buff;
using UIFrameWork;

///移动棋子周围或目标位置周围出现了指定棋子
public class Buff_Value_3 : Buff
{
    public int chessId;
    public override bool CanMoveChess()
    {
        // && binds tighter than ||, so each HaveChess test guards the chess.Id read beside it, and
        // any one true pair is enough. The code expects UP, Down, Right and Left to be set on both
        // tiles.
        if (Singleton<War_Data>.Instance.Now_Player.Last_MapButton.UP.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Last_MapButton.UP.chess.Id==chessId||
        Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Down.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Down.chess.Id==chessId||
        Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Right.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Right.chess.Id==chessId||
        Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Left.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Left.chess.Id==chessId)
        {
            return true;
        }
        // The destination tile is checked second, so a matching neighbour of the starting tile is
        // enough on its own.
        if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.chess.Id==chessId||
        Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.chess.Id==chessId||
        Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.chess.Id==chessId||
        Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.chess.Id==chessId)
        {
            return true;
        }
// Reached only when none of the eight neighbours match; the tip uses the text before the first '|'
// in the name.
ChessConfig config=GameConfigDataBase.GetConfigData<ChessConfig>(chessId.ToString(),null);  
         UIManager.instance.ShowTips("該棋子周圍或目標位置周圍有【"+config.Name.Split('|')[0]+"】方可移動");
        return false;
    }

    public override bool CanJumpChess(Map_Button MiddleButton)
    {
        // Runs the same eight checks as CanMoveChess, in the same order, and returns true at the
        // first match.
        if (Singleton<War_Data>.Instance.Now_Player.Last_MapButton.UP.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Last_MapButton.UP.chess.Id==chessId||
        Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Down.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Down.chess.Id==chessId||
        Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Right.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Right.chess.Id==chessId||
        Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Left.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Last_MapButton.Left.chess.Id==chessId)
        {
            return true;
        }
        if (Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Now_MapButton.UP.chess.Id==chessId||
        Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Down.chess.Id==chessId||
        Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Right.chess.Id==chessId||
        Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.HaveChess()&&Singleton<War_Data>.Instance.Now_Player.Now_MapButton.Left.chess.Id==chessId)
        {
            return true;
        }
         ChessConfig config=GameConfigDataBase.GetConfigData<ChessConfig>(chessId.ToString(),null);  
         UIManager.instance.ShowTips("該棋子周圍或目標位置周圍有【"+config.Name.Split('|')[0]+"】方可移動");
        return false;
    }

    public override void initBuff(string data)
    {
       // data is the single chessId.
       chessId=int.Parse(data);
    }
}
