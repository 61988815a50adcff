/*
 * Builds a value buff from a "type:params" string and binds it to one chess piece. Create is the
 * only entry point. It splits the string, picks a class by exact match on the type text and sets
 * the buff's chess. It attaches any tip or effect object that type needs, runs initBuff with the
 * parameter segment and returns the buff.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Create is static, and Instantiate is reached through the MonoBehaviour base, so no instance of
/// this component has to exist in a scene.
/// </summary>
public class ValueBuffFactory : MonoBehaviour
{
    /// <summary>
    /// value takes the form "type:params". The text before the first ':' picks the buff class, and
    /// the second segment is handed to initBuff. Any later segments are dropped, so "10:5:2" passes
    /// only "5". An input with no ':' makes values[1] throw for every known type.
    /// </summary>
    public static Buff Create(Chess chess,string value)
    {
        // Split keeps empty segments, so "1:" still yields two entries and passes an empty string
        // to initBuff rather than throwing.
        string[] values = value.Split(':');
        // Matching is on the exact text, so "01" or " 1" find no case and fall through to the null
        // return.
        switch (values[0])
        {
            case "1":
                Buff_Value_1 buff_Value_1 = new Buff_Value_1()
                {
                    chess = chess,
                };
                buff_Value_1.initBuff(values[1]);
                return buff_Value_1;
            case "2":
                Buff_Value_2 buff_Value_2 = new Buff_Value_2()
                {
                    chess = chess
                };
                buff_Value_2.initBuff(values[1]);
                return buff_Value_2;
            case "3":
                Buff_Value_3 buff_Value_3 = new Buff_Value_3()
                {
                    chess = chess
                };
                buff_Value_3.initBuff(values[1]);
                return buff_Value_3;
            case "4":
                Buff_Value_4 buff_Value_4 = new Buff_Value_4()
                {
                    chess = chess
                };
                buff_Value_4.initBuff(values[1]);
                return buff_Value_4;
            case "5":
                Buff_Value_5 buff_Value_5 = new Buff_Value_5()
                {
                    chess = chess
                };
                buff_Value_5.initBuff(values[1]);
                return buff_Value_5;
            case "6":
                Buff_Value_6 buff_Value_6 = new Buff_Value_6()
                {
                    chess = chess
                };
                buff_Value_6.initBuff(values[1]);
                return buff_Value_6;
            case "7":
                Buff_Value_7 buff_Value_7 = new Buff_Value_7()
                {
                    chess = chess
                };
                buff_Value_7.initBuff(values[1]);
                return buff_Value_7;
            case "8":
                Buff_Value_8 buff_Value_8 = new Buff_Value_8()
                {
                    chess = chess
                };
                buff_Value_8.initBuff(values[1]);
                return buff_Value_8;
            case "9":
                Buff_Value_9 buff_Value_9 = new Buff_Value_9()
                {
                    chess = chess
                };
                buff_Value_9.initBuff(values[1]);
                return buff_Value_9;
            case "10":
                Buff_Value_10 buff_Value_10 = new Buff_Value_10()
                {
                    chess = chess
                };
                buff_Value_10.initBuff(values[1]);
                // Unlike cases 11 and 12, the tip object and its text are created only after
                // initBuff has run, so both are unset while initBuff executes. The tip is parented
                // under chess.BuffKuang.
                buff_Value_10.buttTips = Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/ChessBuffTips"), chess.BuffKuang);
                // The number text is taken from the tip's first child; GetComponent returns null
                // if that child carries no Text.
                buff_Value_10.buttTipsNum = buff_Value_10.buttTips.transform.GetChild(0).GetComponent<Text>();
                return buff_Value_10;
            case "11":
                Buff_Value_11 buff_Value_11 = new Buff_Value_11()
                {
                    chess = chess,
                    buttTips =Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/ChessBuffTips"),chess.BuffKuang)
                };
                // Here the tip and its text are assigned before initBuff, so both are already in
                // place when initBuff runs.
                buff_Value_11.buttTipsNum = buff_Value_11.buttTips.transform.GetChild(0).GetComponent<Text>();
                buff_Value_11.initBuff(values[1]);
                return buff_Value_11;
            case "12":
                Buff_Value_12 buff_Value_12 = new Buff_Value_12()
                {
                    chess = chess,
                    buttTips = Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/ChessBuffTips"), chess.BuffKuang)
                };
                buff_Value_12.buttTipsNum = buff_Value_12.buttTips.transform.GetChild(0).GetComponent<Text>();
                buff_Value_12.initBuff(values[1]);
                return buff_Value_12;
            case "15":
                Buff_Value_15 buff_Value_15 = new Buff_Value_15
                {
                    chess = chess,
                    buff_effect = Instantiate(Resources.Load<Transform>("Map/chess_value_buff"), chess.transform)
                };
                // The effect is spawned under the piece's own transform rather than BuffKuang, and
                // it is hidden before initBuff runs.
                buff_Value_15.buff_effect.gameObject.SetActive(false);
                buff_Value_15.initBuff(values[1]);
                return buff_Value_15;
            case "16":
                Buff_Value_16 buff_Value_16 = new Buff_Value_16
                {
                    chess = chess
                };
                buff_Value_16.initBuff(values[1]);
                return buff_Value_16;
        }
        // Reached for any type text without a case, including "13", "14" and anything above "16".
        // Callers get null here, not an exception, so they must check the result.
        return null;
    }
}
