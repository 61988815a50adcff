/*
 * Drives the startup loading screen. Awake settles the language and answer version from
 * PlayerPrefs. Start converts Excel config workbooks to CSV on Windows and Android and launches
 * two coroutines that load the music and large-portrait asset bundles into ResourcesMgr. Each
 * coroutine bumps OKindex when it finishes, whether it succeeded or failed. Update moves the bar
 * toward the weighted download progress and, once both loads are done, hands off to LoginUI
 * exactly once. A further coroutine can fill a SQLite table from JSON resources and then preload
 * Answer_Panel.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;
using Excel;
using Jump.Sql;

using DG.Tweening;


using UIFrameWork;

public class LoadingUI : BaseUI {
	//界面元素
    Image LiadingTiao;//进度条  
    Text LiadingText;//进度百分比  

 
    /// <summary>
    /// Bundle files under streaming assets; Start loads MusicPath and LiHuiPath.
    /// </summary>
    String MusicPath = Application.streamingAssetsPath + "/music";
    String LiHuiPath = Application.streamingAssetsPath + "/lihuibig";

    String uiPath = Application.streamingAssetsPath + "/ui";

   float SceenC=1;
   string tips_v="";
   private bool noMusicFile;

    // 用来缓存Bundle    
    private AssetBundleCreateRequest LoadingMusicRequest;
      /// <summary>
      /// uwr is the music request and uwr_ui the portrait request. StartCoroutine runs each
      /// coroutine up to its first yield, so both are assigned in Start before Update reads them.
      /// </summary>
      UnityWebRequest uwr;
      UnityWebRequest uwr_ui;
      bool LoadError=false;
      bool LoadError_ui=false;
      bool isLogin;
      int OKindex=0;
      bool isCreateDB;
      bool isUpdateOver;//是否完成资源更新检查
       

      
      //这是进度条会走的值，一点一点让进度条看起来不是卡顿的  
      private float curProgressValue  ;   
      //当前动画是否在播放  
      private bool AniLock ;   


	public void Awake() {
		// The system language gives the default, but a saved PlayerPrefs value wins; on first run
		// the default is saved. Example: a Chinese system with nothing saved stores "Chinese".
		if (Application.systemLanguage.ToString().Contains("Chinese"))
        {
            Global_Data.systemLanguage = "Chinese";
        }
        else
        {
            Global_Data.systemLanguage = "English";
        }

        if (string.IsNullOrEmpty(PlayerPrefs.GetString("systemLanguage")))
            PlayerPrefs.SetString("systemLanguage", Global_Data.systemLanguage);
        else
        {
            Global_Data.systemLanguage = PlayerPrefs.GetString("systemLanguage");
        }

         // Same rule for the answer version: a saved value overrides the Global_Data default.
         if (string.IsNullOrEmpty(PlayerPrefs.GetString("Base_VERSION_Answer")))
            PlayerPrefs.SetString("Base_VERSION_Answer", Global_Data.Base_VERSION_Answer);
        else
        {
            Global_Data.Base_VERSION_Answer = PlayerPrefs.GetString("Base_VERSION_Answer");
        }


        currentUIType.type = UIFormType.Normal;
        currentUIType.mode = UIFormShowMode.Normal;
 
        currentUIType.lucenyType = UIFormLucenyType.Lucency;
        LiadingTiao=UnityHelper.Find(this.transform, "loading/loading_filled").GetComponent<Image>();
        LiadingText=UnityHelper.Find(this.transform, "loading/Num").GetComponent<Text>();
    }

	void Start(){
		LiadingText.text = "0%";
		if(Application.platform==RuntimePlatform.Android){
			Global_Data.Instance.canLogic=true;
		}
		
		// Conversion runs synchronously on these two platforms, before the bundle loads start.
		if (Application.platform == RuntimePlatform.WindowsPlayer ||Application.platform == RuntimePlatform.Android)            
            MakeCSV();//配置表

        StartCoroutine(ReadDataMusic(MusicPath));
        StartCoroutine(ReadData(LiHuiPath));
        Global_Data.Instance.NewbieList=GameConfigDataBase.GetConfigDatas<NewbieConfig>();
        Global_Data.Instance.TalkList=GameConfigDataBase.GetConfigDatas<TalkConfig>();
    }
    /// <summary>
    /// Waits for the request; a network or HTTP error sets LoadError, and otherwise the bundle goes
    /// into MusicAb. OKindex rises in both cases.
    /// </summary>
    IEnumerator ReadDataMusic(string path)    {
        uwr = UnityWebRequestAssetBundle.GetAssetBundle(path);
        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            LoadError=true;
            OKindex++;
            Debuger.Log("没有资源" + uwr.error);
        }
        else if (uwr.isDone)
        {
            Debug.Log(path+"    OK");
            ResourcesMgr.GetInstance().MusicAb = DownloadHandlerAssetBundle.GetContent(uwr);
            OKindex++;
        }
    }
        IEnumerator ReadData(string path)
    {
        // Same flow for the portrait bundle into LiHuiBig; both coroutines share the one LoadError
        // flag.
        uwr_ui = UnityWebRequestAssetBundle.GetAssetBundle(path);
        yield return uwr_ui.SendWebRequest();

        if (uwr_ui.isNetworkError || uwr_ui.isHttpError)
        {
            LoadError=true;
            OKindex++;
            Debuger.Log("没有资源" + uwr_ui.error);
        }
        else if (uwr_ui.isDone)
        {
            Debug.Log(path+"    OK");
            ResourcesMgr.GetInstance().LiHuiBig= DownloadHandlerAssetBundle.GetContent(uwr_ui);
            OKindex++;
        }
    }
    void Update(){
        if(AniLock){
            return;
        }
         
        // OKindex counts finished pack loads, failed ones included. Both must finish and the bar
        // must reach 100; a failed pack's progress never fills the bar, so after a failure the
        // screen goes on without it.
        if((curProgressValue>=100||LoadError)&&OKindex>=2){
            LiadingText.text= "100%";
            LiadingTiao.fillAmount= 1;
            var SLC=GameConfigDataBase.GetConfigDataOneById<LieZhuanSoldierConfig>("310100508");
            AniLock=true;
            // Both requests are disposed only here, after both loads have finished.
            uwr.Dispose();uwr_ui.Dispose();
            Global_Data.Instance.SectionList=GameConfigDataBase.GetConfigDatas<SectionConfig>();
            UIManager.instance.ShowUI("LoginUI", null);
            return;
        }
         
        // The target weights music at 20 and portraits at 80; example: music done and portraits
        // half done gives 60. The bar climbs 200 units per second while below the target, so it
        // can pass the target by one frame's step.
        if(curProgressValue<(uwr.downloadProgress*20+uwr_ui.downloadProgress*80)){
            curProgressValue+= 200 * Time.deltaTime; 
        }

        LiadingTiao.fillAmount=curProgressValue/ 100f;
        LiadingText.text=(int)curProgressValue+"%";
 
        // Moves the percentage label so it follows the filled edge: bar width × fillAmount.
        LiadingText.transform.localPosition = new Vector3( LiadingTiao.rectTransform.rect.width * LiadingTiao.fillAmount,LiadingText.transform.localPosition.y, 0);
        if (curProgressValue >= 100)
            LiadingText.text = "100%";
    }
    public override void BeginAni() {
        

    }


    public override void EndAni() {



    }
	#region Config相关
	/// <summary>
	/// Converts each workbook with its own converter, all in UTF-8.
	/// </summary>
	private void MakeCSV()
	{
		string path = Application.streamingAssetsPath + "/配置表.xlsx";
		Debug.Log(path);
		ExcelUtility excelUtility = new ExcelUtility(path);
		Debug.Log(path);
		Encoding outPutEncoding = Encoding.GetEncoding("utf-8");
		excelUtility.ConvertToCSV(outPutEncoding);
		Debug.Log(path);

		//sign 错误提示表 单独放出来读  方便改
		excelUtility = new ExcelUtility(Application.streamingAssetsPath + "/错误提示.xlsx");
		excelUtility.ConvertToErrorCSV(outPutEncoding);

		excelUtility = new ExcelUtility(Application.streamingAssetsPath + "/资源表.xlsx");
		excelUtility.ConvertToZiYuanCSV(outPutEncoding);


		excelUtility = new ExcelUtility(Application.streamingAssetsPath + "/武将配置表.xlsx");
		excelUtility.ConvertToHeroCSV(outPutEncoding);
		

		excelUtility = new ExcelUtility(Application.streamingAssetsPath + "/武将列传.xlsx");
		excelUtility.ConvertToLieZhuanCSV(outPutEncoding);

		excelUtility = new ExcelUtility(Application.streamingAssetsPath + "/技能配置表.xlsx");
		excelUtility.ConvertToJiNengCSV(outPutEncoding);

		excelUtility = new ExcelUtility(Application.streamingAssetsPath + "/武将强化.xlsx");
		excelUtility.ConvertToQiangHuaCSV(outPutEncoding);

		excelUtility = new ExcelUtility(Application.streamingAssetsPath + "/组合效果表.xlsx");
		excelUtility.ConvertToZuHeEffectConfigCSV(outPutEncoding);

		excelUtility = new ExcelUtility(Application.streamingAssetsPath + "/属性说明表.xlsx");
		excelUtility.ConvertToValueConfigCSV(outPutEncoding);

		excelUtility = new ExcelUtility(Application.streamingAssetsPath + "/技能强化.xlsx");
		excelUtility.ConvertToJiNengQiangHuaConfigCSV(outPutEncoding);

	}

	#endregion



	#region 题目相关



	/// <summary>
	/// Opens the database and skips the import if the table already exists; otherwise it creates
	/// the table and imports resources Answer_Data_0 to Answer_Data_17. It then closes the
	/// connection, sets isCreateDB and preloads Answer_Panel.
	/// </summary>
	IEnumerator LoadingAnswerToDB()
	{
		bool haveDB = false;
		if (DBManager.Instance.OpenSQLite("sqlite4unity"))
		{
			//数据库中是否已经创建表
			if (DBManager.Instance.ReadFullTable("LieZhuanSoldier") != null)
			{
				haveDB = true;
			}
			else
			{
				Debug.Log("创建题目表");
				//创建数据库表    (怪物表)
				DBManager.Instance.CreateTable("LieZhuanSoldier",
							  new string[] { "Id", "Name", "baseAttack", "baseHp", "criticalStrikeRate", "antiStrikeRate", "continuityHurt", "criticalHurtRate" ,"skillIds"},
							  new string[] { "INTEGER", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT","TEXT"}
				);
			}

		}
		// Waits one frame between the table check and the import.
		yield return null;
		if (!haveDB)
		{
			for (int i = 0; i < 18; i++)
			{
				ResourceRequest request = Resources.LoadAsync("Answer_Data_" + i);
				yield return request;
				if (request.isDone)
				{
					TextAsset textAsset = request.asset as TextAsset;
					// A missing resource is skipped and the loop moves to the next index.
					if (textAsset != null)
					{
						JsonData ConfigJD = JsonMapper.ToObject(textAsset.text);
						int count = ConfigJD["RECORDS"].Count;
						// Each file's rows go in inside one BEGIN/COMMIT transaction.
						DBManager.Instance.ExecuteQuery("BEGIN");
						for (int j = 0; j < count; j++)
						{
							// Each value is wrapped in single quotes with inner quotes doubled, as
							// SQL string literals need.
							DBManager.Instance.InsertValues("LieZhuanSoldier",
							"'" + ConfigJD["RECORDS"][j]["c_oid"].ToString().Replace("'", "''") + "'",
							"'" + ConfigJD["RECORDS"][j]["c_type"].ToString().Replace("'", "''") + "'",
							"'" + ConfigJD["RECORDS"][j]["c_level"].ToString().Replace("'", "''") + "'",
							"'" + ConfigJD["RECORDS"][j]["c_status"].ToString().Replace("'", "''") + "'",
							"'" + ConfigJD["RECORDS"][j]["c_sudoku_info"].ToString().Replace("'", "''") + "'",
							"'" + ConfigJD["RECORDS"][j]["c_sudoku_answer"].ToString().Replace("'", "''") + "'",
							"'" + ConfigJD["RECORDS"][j]["c_order"].ToString().Replace("'", "''") + "'",
							"'" + ConfigJD["RECORDS"][j]["c_game_type"].ToString().Replace("'", "''") + "'",
							"'" + ConfigJD["RECORDS"][j]["c_use_fun"].ToString().Replace("'", "''") + "'",
							"0"
							);

						}
						DBManager.Instance.ExecuteQuery("COMMIT");
					}

					Debug.Log(i);
					yield return null;
				}
			}
		}
		DBManager.Instance.CloseConnection();
		isCreateDB = true;
		Debug.Log("开始预加载答题层");
		UIManager.instance.BeforeLoadUI(new string[] { "Answer_Panel" });


	}
	#endregion

}
