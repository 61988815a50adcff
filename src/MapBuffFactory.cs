/*
 * Builds buff objects and their visuals. Create makes tile effects from a numeric type, PKCreateMB
 * makes PK tile effects from a type plus text, and PKCreateChess attaches PK effects to a single
 * piece. Each branch instantiates a prefab from Resources as a child of the tile or piece, centres
 * it, links the buff back to its owner and fills Info. A type with no case returns null.
 */
using UnityEngine;
using buff;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;

public class MapBuffFactory : MonoBehaviour {

    /// <summary>
    /// data and effectList are read only by types 5, 6 and 7; Info for each type comes from the
    /// MapConfig entry keyed by that type number.
    /// </summary>
    public static Buff Create(Map_Button MB,int type,string[] data,string[] effectList)
    {
        Buff buff=null;

        switch (type)
        {
            case 1:
                Buff_MapEffect_1 buff1=new Buff_MapEffect_1();
                // Types 1 to 6 load the prefab whose name ends with the type number; types 7 and 8
                // reuse prefabs 3 and 4.
                buff1.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_"+type),MB.transform);
                // Zeroing localPosition centres the effect on the tile after Instantiate parents
                // it there.
                buff1.buff_effect.localPosition=Vector3.zero;
                MapConfig mapConfig_1=GameConfigDataBase.GetConfigData<MapConfig>(type.ToString(),null);
                buff1.MB=MB;
                // In every Create branch, HaveChess is called only after MB is assigned.
                buff1.HaveChess();
            buff1.Info=mapConfig_1.Info;
                buff=buff1;
                break;
            case 2:
                Buff_MapEffect_2 buff2=new Buff_MapEffect_2();
                buff2.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_"+type),MB.transform);
                buff2.buff_effect.localPosition=Vector3.zero;
                MapConfig mapConfig_2=GameConfigDataBase.GetConfigData<MapConfig>(type.ToString(),null);
                buff2.MB=MB;
                buff2.HaveChess();
            buff2.Info=mapConfig_2.Info;
                buff=buff2;
                break;
            case 3:
                Buff_MapEffect_3 buff3=new Buff_MapEffect_3();
                buff3.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_"+type),MB.transform);
                buff3.buff_effect.localPosition=Vector3.zero;
                MapConfig mapConfig_3=GameConfigDataBase.GetConfigData<MapConfig>(type.ToString(),null);
                buff3.MB=MB;
                buff3.HaveChess();
            buff3.Info=mapConfig_3.Info;
                buff=buff3;
                break;
            case 4:
                Buff_MapEffect_4 buff4=new Buff_MapEffect_4();
                buff4.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_"+type),MB.transform);
                buff4.buff_effect.localPosition=Vector3.zero;
                MapConfig mapConfig_4=GameConfigDataBase.GetConfigData<MapConfig>(type.ToString(),null);
                buff4.MB=MB;
                buff4.HaveChess();
            buff4.Info=mapConfig_4.Info;
                buff=buff4;
                break;
            case 5:
                Buff_MapEffect_5 buff5=new Buff_MapEffect_5();
                buff5.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_"+type),MB.transform);
                buff5.buff_effect.localPosition=Vector3.zero;
                MapConfig mapConfig_5=GameConfigDataBase.GetConfigData<MapConfig>(type.ToString(),null);
                // Spins the whole effect by a further 360 degrees around its local z axis every
                // 0.8 seconds, looping forever at constant speed.
                buff5.buff_effect.transform.DORotate(new Vector3(0,0,360),0.8f,RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
                // WhoCan comes from the third entry and keeps its default when data has fewer than
                // three entries.
                if (data.Length>=3)
                    {
                        buff5.WhoCan=int.Parse(data[2]);
                    }
                buff5.MB=MB;
                buff5.HaveChess();
            buff5.Info=mapConfig_5.Info;
                buff=buff5;
                break;
            case 6:
                Buff_MapEffect_6 buff6=new Buff_MapEffect_6();
                buff6.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_"+type),MB.transform);
                buff6.buff_effect.localPosition=Vector3.zero;
                MapConfig mapConfig_6=GameConfigDataBase.GetConfigData<MapConfig>(type.ToString(),null);
                // Only child 1 spins, once every 2 seconds, so child 0 keeps the fixed direction
                // set below.
                buff6.buff_effect.transform.GetChild(1).DORotate(new Vector3(0,0,360),2f,RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
                // WhoCan and Direction both need at least four entries. With fewer, neither is set
                // and child 0 keeps its prefab rotation.
                if (data.Length>=4)
                    {
                        buff6.WhoCan=int.Parse(data[2]);
                        buff6.Direction=int.Parse(data[3]);
                        // Direction is a 1-based index, so only 1 to 4 map to an angle: 1 gives 90
                        // degrees, 2 gives -90, 3 gives 180 and 4 gives 0.
                        int[] dire=new int[]{90,-90,180,0};
                        buff6.buff_effect.GetChild(0).eulerAngles=new Vector3(0,0,dire[buff6.Direction-1]);
                    }
                buff6.MB=MB;
                buff6.HaveChess();
                buff6.Info=mapConfig_6.Info;
                buff=buff6;
                break;
            case 7:
                Buff_MapEffect_7 buff7=new Buff_MapEffect_7();
                // Uses the type-3 prefab while Info still comes from the type-7 config.
                buff7.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_3"),MB.transform);
                buff7.buff_effect.localPosition=Vector3.zero;
                MapConfig mapConfig_7=GameConfigDataBase.GetConfigData<MapConfig>(type.ToString(),null);
                // Copies the first two effectList entries into Effect2_3, so effectList needs at
                // least two entries for this type.
                buff7.Effect2_3[0]=effectList[0];
                buff7.Effect2_3[1]=effectList[1];
                buff7.MB=MB;
                buff7.HaveChess();
                buff7.Info=mapConfig_7.Info;
                buff=buff7;
                break;
            case 8:
                Buff_MapEffect_8 buff8=new Buff_MapEffect_8();
                buff8.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_"+4),MB.transform);
                buff8.buff_effect.localPosition=Vector3.zero;
                // Info comes from the type-8 config even though the prefab is the type-4 one.
                MapConfig mapConfig_8=GameConfigDataBase.GetConfigData<MapConfig>(type.ToString(),null);
                buff8.MB=MB;
                buff8.HaveChess();
                buff8.Info=mapConfig_8.Info;
                buff=buff8;
                break;
        }

        return buff;
    }

        /// <summary>
        /// Unlike Create, Info is passed in rather than read from config, and HaveChess is not
        /// called. initBuff parses value after MB and Info are set.
        /// </summary>
        public static Buff PKCreateMB(Map_Button MB,int type,string Info,string value)
    {
        Buff buff=null;

        switch (type)
        {
            case 1:
                Buff_PK_MapEffect_1 buff1=new Buff_PK_MapEffect_1();
                // Prefab numbers do not follow the type: 1 uses map_buff_4, 2 uses map_buff_2, 3
                // uses map_buff_6 and 4 uses map_buff_1.
                buff1.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_4"),MB.transform);
                buff1.buff_effect.localPosition=Vector3.zero;
                buff1.MB=MB;
                buff1.Info=Info;
                buff1.initBuff(value);
                buff=buff1;
                break;
            case 2:
                Buff_PK_MapEffect_2 buff2=new Buff_PK_MapEffect_2();
                buff2.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_2"),MB.transform);
                buff2.buff_effect.localPosition=Vector3.zero;
                buff2.MB=MB;
                buff2.Info=Info;
                buff2.initBuff(value);
                buff=buff2;
                break;
                
            case 3:
                Buff_PK_MapEffect_3 buff3=new Buff_PK_MapEffect_3();
                buff3.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_6"),MB.transform);
                buff3.buff_effect.localPosition=Vector3.zero;
                buff3.MB=MB;
                buff3.Info=Info;
                buff3.initBuff(value);
                buff=buff3;
                break;

            case 4:
                Buff_PK_MapEffect_4 buff4=new Buff_PK_MapEffect_4();
                buff4.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_1"),MB.transform);
                buff4.buff_effect.localPosition=Vector3.zero;
                buff4.MB=MB;
                buff4.Info=Info;
                buff4.initBuff(value);
                buff=buff4;
                break;
        }

        return buff;
    }

         /// <summary>
         /// In every branch, this parents the effect to the piece's transform and sets chess before
         /// calling initBuff(value).
         /// </summary>
         public static Buff PKCreateChess(Chess chess,int type,string Info,string value)
    {
        Buff buff=null;

        switch (type)
        {
            case 1:
                Buff_PK_ChessEffect_1 buff1=new Buff_PK_ChessEffect_1();
                buff1.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/map_buff_5"),chess.transform);
                buff1.buff_effect.localPosition=Vector3.zero;
                // Same endless 0.8-second spin as tile type 5.
                buff1.buff_effect.transform.DORotate(new Vector3(0,0,360),0.8f,RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
                buff1.chess=chess;
                buff1.Info=Info;
                buff1.initBuff(value);
                buff=buff1;
                break;
            case 2:
                Buff_PK_ChessEffect_2 buff2=new Buff_PK_ChessEffect_2();
                buff2.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/pk_chess_buff_1"),chess.transform);
                buff2.buff_effect.localPosition=Vector3.zero;
                // Fades the effect's Image alpha to 0 over 0.8 seconds and repeats forever, so
                // this prefab needs an Image component.
                buff2.buff_effect.transform.GetComponent<Image>().DOFade(0,0.8f).SetLoops(-1).SetEase(Ease.Linear);
                buff2.chess=chess;
                buff2.Info=Info;
                buff2.initBuff(value);
                buff=buff2;
                break;
                
            case 3:
                Buff_PK_ChessEffect_3 buff3=new Buff_PK_ChessEffect_3();
                // This is the only effect loaded from EffectPrefabs instead of Map, and it has no
                // tween.
                buff3.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("EffectPrefabs/Lian"),chess.transform);
                buff3.buff_effect.localPosition=Vector3.zero;
                buff3.chess=chess;
                buff3.Info=Info;
                buff3.initBuff(value);
                buff=buff3;
                break;

            case 4:
                Buff_PK_ChessEffect_4 buff4=new Buff_PK_ChessEffect_4();
                buff4.buff_effect=Instantiate<Transform>(Resources.Load<Transform>("Map/pk_chess_buff_2"),chess.transform);
                buff4.buff_effect.localPosition=Vector3.zero;
                // Same endless fade as type 2, on a different prefab that also needs an Image.
                buff4.buff_effect.transform.GetComponent<Image>().DOFade(0,0.8f).SetLoops(-1).SetEase(Ease.Linear);
                buff4.chess=chess;
                buff4.Info=Info;
                buff4.initBuff(value);
                buff=buff4;
                break;
        }

        return buff;
    }

    
}
