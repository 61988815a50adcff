/*
 * Declares the field state of the War_Panel class, a BaseUI subclass: references to Unity UI
 * buttons, texts, images, transforms, scroll views and toggles grouped into regions, plus boolean
 * flags, float timers, DOTween handles and a few config and data objects. Fields have no behaviour
 * here; reference fields with no initializer start as null and value fields start at their C#
 * defaults. Every boolean flag starts false, whether it is set explicitly or left to the default.
 */
using Coffee.UIEffects;
using DG.Tweening;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class War_Panel : BaseUI {
    private Button Back;
    private GameObject BackKuang;
    private Button NoBack;
    private Button YesBack;
    private Text AnswerName;
    public GameObject StoryPlay;
    private GameObject AllStoryPlayButton;
    private GameObject AllChess;
    private Transform MayUI;
    private GameObject Story;
    private Button Guo;
    private Transform AllStory;
    private Text StoryName;
    /// <summary>
    /// Stores a DOTween Tween handle so a started tween can be reached again after creation; it is
    /// null until a tween is stored here.
    /// </summary>
    private Tween TextTween;
    private Text BuNum;
    private Button Help;
    private Button HelpTips;
    private Button LieZhuanHelp;
    private Button LieZhuanHelpTips;
    public Transform Select;
    private GameObject Silk;
    private Button SilkBack;
    public Button Gua;
    private Button QiYi;
    private Button GuaIn;
    private Button QiYiIn;
    private Button RePlay;
    private GameObject AllGuaXiang;
    private Text GuanKaYaoQiu;
    #region Story界面
    private Text StoryJiangLiFinish;
    //奖励界面
    private Transform StoryJiangLi;
    #endregion
    #region Silk界面
    private ScrollRect QiYiView;

    private Button Talk_ALL;
    private Transform Talk_Kuang;
    private Image Talk_Npc;
    private Text Talk_Npc_Name;
    private Text Talk_Npc_Talk;

    private Text Talk_NoNpc_Talk;

    private Button TipBG;
    private Transform TipBG_Kuang;
    private Image TipBG_NPC;
    private Text TipBG_Name;
    private Image TipBG_Icon;
    private Text TipBG_Info1;
    private Text TipBG_Info2;

    /// <summary>
    /// The explicit false equals the C# default for bool, so removing the initializer would not
    /// change the starting state.
    /// </summary>
    private bool isUseJin = false;
    private Button Jin;
    private GameObject SilkBag;
    private GameObject Use;
    private Button SilkBagBack;
    private GameObject AllMask;
    private Text SilkTips;

    private Button SilkBagMaskBack;

    /// <summary>
    /// Public, so code outside the class can read or change this flag; useSileking below is a
    /// separate private flag, and both begin false.
    /// </summary>
    public bool isSilking = false;
    private bool useSileking = false;
    #endregion

    #region PK相关参数
    public GameObject AllPKPlayButton;
    private Button PKBack;
    private Button PKSst;
    private Button EWaiTips;
    private Button PKzhao;
    public Button PKshu;
    public PixelBoDong PKshuEffect;
    public Text PKshuNum;
    private Button PKPass;
    private Transform Hand3;
    private Transform Hand4;
    /// <summary>
    /// No initializer, so this float starts at 0f; birdTime further down starts the same way.
    /// </summary>
    private float NoTouchTime;
    #endregion
    //战旗移动动画
    public ChessMove chessMove;

    #region 刷新相关
    /// <summary>
    /// Starts false; this is a private flag, unlike the public MissionOpenLock further down.
    /// </summary>
    private bool ShuaXinLock = false;
    public Button ShuaXin;
    public Image WuJiangTips;
    public Text WuJiangTipsName;
    public Text WuJiangTipsHP;
    public Text WuJiangTipsAttack;
    public Text WuJiangTipsAttackAdd;
    public Image SoldierTips;
    public Text SoldierTipsName;
    public Text SoldierTipsHP;
    public Text SoldierTipsAttack;
    public Text SoldierTipsAttackAdd;
    #endregion
    #region 列传特有
    //列传特殊
    private Image LieZhuanJindu;
    private Image PassEffect;
    private Image PassEffectBG;
    private Text PassEffectText;
    private Text RoundText;
    private Text AllRoundText;
    private GameObject LieZhuanStar;
    #endregion

    #region 招募界面
    public bool isZhaomu;
    private GameObject ZhaoBG;

    private Button ZhaoBG_Btn;
    private ScrollRect ZhaoSoldierView;
    private GameObject ZhaoSelect;

    private Button Zhaofangqi;
    #endregion
    #region 祈祀界面
    private Button QiXiOpen;
    private Text QiXiTips;
    private GameObject QiXiBG;
    private Button QiXiClose;
    #endregion

    #region 术相关界面
    private GameObject ShuBG;

    private Button ShuBG_Btn;
    private ScrollRect ShuSoldierView;

    public GameObject JiNengBG;
    public GameObject JiNengBG_AllSelect;
    public Button JiNengClose_Btn;
    public Button JiNengSure_Btn;
    public Text JiNengBG_Text;
    #endregion

    #region 立绘
    public Transform LiHui;
    /// <summary>
    /// UIDissolve is the component from Coffee.UIEffects and is the reason that namespace is
    /// imported.
    /// </summary>
    public UIDissolve LiHuiBG;
    public Image LiHuiImage;
    public Image LiHuiNameBG;
    public Text LiHuiName;
    #endregion

    #region 作弊
    private GameObject AddBG;

    private Button NiuZhuanQianKun;
    //排兵布阵单双
    public Toggle Toggle1;
    public Toggle Toggle2;

    public Button AddAnger;

    //一击必胜！
    public Button FastWin;
    #endregion

    #region  任务界面

    public Transform MissionKuang;
    public Text GuangKaInfo;
    public Transform TiaoZhanInfo;

    public Button GuanKaMissionBtn;
    public Button TiaoZhanMissionBtn;
    public Button MissionOpen;
    /// <summary>
    /// Public and starting false, so other classes can read or set this lock alongside the mission
    /// buttons above it.
    /// </summary>
    public bool MissionOpenLock = false;
    #endregion

    #region 战棋数据界面

    public Transform ChessDataKuang;
    public Image ChessDataIcon;
    public Text ChessDataTitle;
    public Text ChessDataInfo;

    public Text ChessDataName;

    public Image ChessDataQuan;
    public Text ChessDataQuanName;
    #endregion
    //交战字符显示Pos
    public Transform TextEffectPos;

    public GameObject RePlayAni;
    public Transform WarBeginAni;
    private Button BuffTips;
    private Image BuffTipsImage;
    private Text BuffTipsName;
    private Text BuffTipsInfo;

    //连击特效
    public Combo Combo;

    public Transform All_JianTou;

    #region 关于技能
    //动画展示区
    private bool AniLock = false;
    //祈祀加强
    public bool isQiXiChange = false;
    //招募界面选择特效
    public int zhaoSoldierIndex;
    //当前选择的术
    public JiNeng NowJineng;
    #endregion
    #region 关于NPC
    private bool NPCAniLock = false;
    //列传属性
    private LieZhuanConfig NowLieZhuanConfig;
    #endregion

    private float birdTime;

    //Buff介绍弹出
    private bool haveBuffTips;

    //通过后的对话
    private Talk FinishTalk;

    #region 新手导学
    public GuideMask Newbie;
    private Material MaskQuan;
    /// <summary>
    /// A second DOTween handle, kept apart from TextTween so each tween can be stored and reached
    /// on its own; it is null until assigned.
    /// </summary>
    private Tween NewbieTween;
    /// <summary>
    /// Starts false by default because no initializer is given.
    /// </summary>
    private bool haveBeginTalk;
    #endregion
}
