using System.Collections.Generic;
using UnityEngine;
using UIFrameWork;

/// <summary>
/// 移動動畫類
/// </summary>
public class AnimationData
{
    /// <summary>
    /// 動畫類型
    /// </summary>
    public AnimationType AT;

    /// <summary>
    /// 動畫等待時間，需要等待之前的動畫結束
    /// </summary>
    public float waitingtime;

    /// <summary>
    /// 操控的棋子
    /// </summary>
    public Chess handleChess;
    /// <summary>
    /// The list fields sit beside the single ones so one entry can drive several pieces, targets or
    /// tiles; the blast effects fill only handleMBList.
    /// </summary>
    public List<Chess> handleChessList = new List<Chess>();

    /// <summary>
    /// 操控的棋子要去的地方，去的地方可以不是一個格子
    /// </summary>
    public Vector3 handleTo;
    public List<Vector3> handleToList = new List<Vector3>();

    /// <summary>
    /// 操控的格子，此格子在棋子對應的格子列表中，所以棋子移動後他們的關係依舊存在。
    /// </summary>
    public Map_Button handleMB;
    public List<Map_Button> handleMBList = new List<Map_Button>();

    public List<TalkConfig> TCL;
    public int CreateChessId;
    public int CreateChessBackId;
}
