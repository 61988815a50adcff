/*
 * Maps a piece's type string to a new type buff bound to that piece.
 */
using UnityEngine;
using buff;

/// <summary>
/// 工厂：初始化棋子类型buff
///棋子的类型，1金、2木、3水、4火、5土、0特殊
/// </summary>
public class TypeBuffFactory : MonoBehaviour {

    public static Buff Create(Chess chess,string type)
    {
        // Only "0", "2", "3", "4" and "5" have buffs. "1" and any other string, including null,
        // fall to default and return null. Matching is exact, so " 2" or "02" also return null.
        switch (type)
        {
            case "0":
                Buff_Type_0 buff0=new Buff_Type_0();
                buff0.chess=chess;
                return buff0;
            case "2":
                Buff_Type_2 buff2=new Buff_Type_2();
                 buff2.chess=chess;
                return buff2;
            case "3":
                Buff_Type_3 buff3=new Buff_Type_3();
                buff3.chess=chess;
                return buff3;
            case "4":
                Buff_Type_4 buff4=new Buff_Type_4();
                buff4.chess=chess;
                return buff4;
            case "5":
                Buff_Type_5 buff5=new Buff_Type_5();
                buff5.chess=chess;
                return buff5;
            default:
                return null;
        }
    }
}
