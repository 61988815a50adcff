/*
 * Turns a skill configuration into a live skill component. Create reads the integer Type of the
 * given JiNengConfig, makes a fresh GameObject under the War_Data singleton's WP.StoryPlay
 * transform, and attaches the JiNeng_N component whose number equals that Type, from 1 to 25. Each
 * new component gets the config, the Chess piece passed in and a starting jiNengState, and is then
 * returned as its JiNeng base. Types 8 and 25 start in Launch, every other handled type starts in
 * Select, and any Type outside 1 to 25 gives null with no object created. The factory keeps no
 * state, and nothing here holds or destroys the object it returns.
 */
using UnityEngine;

/// <summary>
/// Create is static, so callers reach it as JiNengFactory.Create without any instance of this
/// MonoBehaviour being present in the scene.
/// </summary>
public class JiNengFactory : MonoBehaviour
{
    /// <summary>
    /// 生成技能
    /// </summary>
    public static JiNeng Create(JiNengConfig JNC, Chess WuJiang)
    {
        // Logs the requested Type on every call, handled or not, before dispatch; for an unhandled
        // Type this log line is the only effect the call has.
        Debug.Log(JNC.Type);
        // The switch maps Type one-to-one onto the class number, so Type 14 builds a JiNeng_14. A
        // new skill class needs a new case here, because a Type with no case returns null rather
        // than raising an error.
        switch (JNC.Type)
        {
            case 1:
            {
                    // The object initializer sets parent before localScale. Assigning
                    // Transform.parent keeps the world transform, so if StoryPlay has scale 2,
                    // parenting alone leaves localScale at 0.5; the following localScale
                    // assignment resets it to 1, giving a world scale of 2 that follows the
                    // parent. Position is not touched, so the object keeps world position (0,0,0)
                    // and its local position is whatever offset that is from StoryPlay.
                    JiNeng_1 jineng1 = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_1>();
                    // AddComponent has already run the component's Awake and OnEnable by this
                    // point on the new active object, so those callbacks see myJNC, jiNengState
                    // and MyWuJiang still at their defaults; only Start and later callbacks see
                    // the values set here.
                    jineng1.myJNC = JNC;
                    // Select is the starting state for every handled type except 8 and 25, which
                    // are set to Launch instead.
                    jineng1.jiNengState = JiNengState.Select;
                    // MyWuJiang records the Chess piece passed in as the user of this skill.
                    jineng1.MyWuJiang = WuJiang;
                    // The value leaves through the JiNeng return type, so a caller needing members
                    // declared only on JiNeng_1 has to cast it back.
                    return jineng1;
            }
            // Types 2 through 7 repeat the type 1 steps exactly, differing only in the component
            // class attached.
            case 2:
            {
                    JiNeng_2 jineng2 = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_2>();
                    jineng2.myJNC = JNC;
                    jineng2.jiNengState = JiNengState.Select;
                    jineng2.MyWuJiang = WuJiang;
                    return jineng2;
            }
            case 3:
            {
                    JiNeng_3 jineng3 = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_3>();
                    jineng3.myJNC = JNC;
                    jineng3.jiNengState = JiNengState.Select;
                    jineng3.MyWuJiang = WuJiang;
                    return jineng3;
            }

            case 4:
            {
                    JiNeng_4 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_4>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
            }

            case 5:
            {
                    JiNeng_5 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_5>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
            }

            case 6:
            {
                    JiNeng_6 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_6>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
            }
            case 7:
                {
                    JiNeng_7 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_7>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 8:
                {
                    JiNeng_8 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_8>();
                    jineng.myJNC = JNC;
                    // Type 8 is one of the two handled types, with 25, whose component starts in
                    // Launch rather than Select.
                    jineng.jiNengState = JiNengState.Launch;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            // From type 9 up to type 24 every case returns to a Select start.
            case 9:
                {
                    JiNeng_9 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_9>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 10:
                {
                    JiNeng_10 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_10>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 11:
                {
                    JiNeng_11 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_11>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 12:
                {
                    JiNeng_12 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_12>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 13:
                {
                    JiNeng_13 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_13>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            // Each call builds its own GameObject, so calling Create twice with the same config
            // leaves two separate skill objects under StoryPlay.
            case 14:
                {
                    JiNeng_14 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_14>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 15:
                {
                    JiNeng_15 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_15>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 16:
                {
                    JiNeng_16 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_16>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 17:
                {
                    JiNeng_17 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_17>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 18:
                {
                    JiNeng_18 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_18>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 19:
                {
                    JiNeng_19 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_19>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 20:
                {
                    JiNeng_20 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_20>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 21:
                {
                    JiNeng_21 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_21>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 22:
                {
                    JiNeng_22 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_22>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 23:
                {
                    JiNeng_23 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_23>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 24:
                {
                    JiNeng_24 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_24>();
                    jineng.myJNC = JNC;
                    jineng.jiNengState = JiNengState.Select;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            case 25:
                {
                    JiNeng_25 jineng = new GameObject()
                    {
                        transform = { parent = Singleton<War_Data>.Instance.WP.StoryPlay.transform, localScale = Vector3.one }
                    }.AddComponent<JiNeng_25>();
                    jineng.myJNC = JNC;
                    // Type 25 is the highest handled value and, like type 8, starts in Launch.
                    jineng.jiNengState = JiNengState.Launch;
                    jineng.MyWuJiang = WuJiang;
                    return jineng;
                }
            // Any other Type, such as 0, a negative value or 26, lands here: no GameObject is
            // made, the debug log is the only effect, and the caller receives null, which it must
            // check before using the result.
            default: return null;
        }
    }
}
