using UnityEngine;

/// <summary>
/// The biography (LieZhuan) part of the battle screen that Map_Button, ChessMove, Player,
/// RobotManager and ShowAni call. Story play never reaches these; the biography battle fills them.
/// </summary>
public partial class War_Panel
{
    public void onPass()
    {
    }

    bool isPKOver()
    {
        return false;
    }

    void onQiXiClose()
    {
    }

    public void onSureQiXi(Map_Button enemyTile)
    {
    }

    public Chess CreateOnePKChess(string soldierId, Map_Button mb, Player owner, bool recruit)
    {
        return null;
    }

    public void CreateOnePKChessMove(ChessMove card, Map_Button mb, Player owner)
    {
    }

    public void CreateAddAngerEffect(int count, Vector3 pos)
    {
    }
}
