/*
 * Runs a market panel with two tabs. The free tab has six slots, each unlocked by watching an ad,
 * and the paid tab has up to six generals bought with in-game money. OnEnable resets to the free
 * tab and calls UpdateData, which asks the server for the latest market and user logs and fills
 * the per-slot arrays and marketLogId. The click handlers check those arrays first, send a
 * purchase tagged with marketLogId, and on success refresh through UpdateData, open BoxHave_PopUp
 * and broadcast the drop list. Update copies stamina and money from Global_Data into the header
 * every frame.
 */
using System.Collections.Generic;
using System.Linq;

using UIFrameWork;

using UnityEngine;
using UnityEngine.UI;

using LitJson;
using DG.Tweening;
using Jump.Tool;
using Jump.Service;

using System;

/// <summary>
/// 自动生成脚本 请手动修改
/// </summary>
public class JiShi_Panel : BaseUI
{
	/// <summary>
	//与界面元素绑定
    /// </summary>

	//Back组件
	private Button Back;
	//FreeKuang组件
	private GameObject FreeKuang;
	//MoneyKuang组件
	private GameObject MoneyKuang;
	//FreeButton组件
	private Button FreeButton;
	//MoneyButton组件
	private Button MoneyButton;
	//Power组件
	private Button Power;
	//PowerNum组件
	private Text PowerNum;
	//Money组件
	private Button Money;
	//MoneyNum组件
	private Text MoneyNum;


	/// <summary>
	/// Slot i of these button arrays is child i of FreeKuang or MoneyKuang, and it matches entry i
	/// of the server lists read in UpdateData.
	/// </summary>
	private Button[] FreeKey=new Button[6];
	private Button[] MoneyKey=new Button[6];
	/// <summary>
	/// Filled by UpdateData for each paid slot and sent as the purchase key.
	/// </summary>
	private int[] generalId=new int[6];
	/// <summary>
	/// Holds each paid slot's price, not a position; onMoneyKey compares it with myMoney and
	/// subtracts it after a successful buy.
	/// </summary>
	private int[] MoneyIndex=new int[6];
	/// <summary>
	/// FreeIndex is how many ads were already watched for a slot, FreeCan is how many are allowed,
	/// and the remaining count is FreeCan minus FreeIndex.
	/// </summary>
	private int[] FreeIndex=new int[6];
	private  int[] FreeCan=new int[6];
	/// <summary>
	/// Id of the latest market log, sent with every purchase; it stays empty until the first
	/// successful UpdateData response.
	/// </summary>
	private string marketLogId="";
	public void Awake()
	{
		currentUIType.type = UIFormType.Normal;
		currentUIType.mode = UIFormShowMode.Normal;
		currentUIType.lucenyType = UIFormLucenyType.Lucency;
		Back=UnityHelper.Find(this.transform, "Back").GetComponent<Button>();
		Back.onClick.AddListener(() =>
		{
			MusicManager.instance.playEffect("touch");//音效 
			// After the panel closes, the main panel is told to refresh its data.
			CloseUI((str) =>
			{
				//通知主界面  更新数据
				EventCenter.Broadcast<string, string>(eEventType.ON_UPDATE, "Main_Panel", "JiShi_Panel");
			}, true);
		});

		FreeKuang=UnityHelper.Find(this.transform, "FreeKuang").gameObject;

		MoneyKuang=UnityHelper.Find(this.transform, "MoneyKuang").gameObject;

		FreeButton=UnityHelper.Find(this.transform, "FreeButton").GetComponent<Button>();
		FreeButton.onClick.AddListener(() =>
		{
			MusicManager.instance.playEffect("touch");//音效             
			FreeKuang.SetActive(true);
			MoneyKuang.SetActive(false);
			// The active tab is drawn at full alpha and the other at 0.7.
			FreeButton.image.color=new Color(1,1,1,1);
			MoneyButton.image.color=new Color(1,1,1,0.7f);
		});

		MoneyButton=UnityHelper.Find(this.transform, "MoneyButton").GetComponent<Button>();
		MoneyButton.onClick.AddListener(() =>
		{
			MusicManager.instance.playEffect("touch");//音效             
			FreeKuang.SetActive(false);
			MoneyKuang.SetActive(true);
			MoneyButton.image.color=new Color(1,1,1,1);
			FreeButton.image.color=new Color(1,1,1,0.7f);
		});

		for(int i=0;i<6;i++){
			// Copies the loop variable so each handler keeps its own slot number instead of the
			// final value of i.
			int index=i;
			// Relies on the first six children of each container being the slot buttons, in order.
			FreeKey[i]=FreeKuang.transform.GetChild(i).GetComponent<Button>();
			FreeKey[i].onClick.AddListener(() =>
			{
				onFreeKey(index);
			});

			MoneyKey[i]=MoneyKuang.transform.GetChild(i).GetComponent<Button>();
			MoneyKey[i].onClick.AddListener(() =>
			{
				onMoneyKey(index);
			});
		}

		Power=UnityHelper.Find(this.transform, "Power").GetComponent<Button>();
		Power.onClick.AddListener(() =>
		{

		});

		PowerNum=Power.transform.GetChild(0).GetComponent<Text>();

		Money=UnityHelper.Find(this.transform, "Money").GetComponent<Button>();

		Money.onClick.AddListener(() =>
		{

		});
		MoneyNum=Money.transform.GetChild(0).GetComponent<Text>();
		// Sets the starting text; Update overwrites it every frame.
		MoneyNum.text=Global_Data.Instance.myMoney.ToString();
	}
	 

	/// <summary>
	/// Checks the remaining free count, plays the slot's ad, and only after the ad succeeds sends
	/// the purchase; the ad is reloaded in both outcomes.
	/// </summary>
	private void onFreeKey(int index){
		MusicManager.instance.playEffect("touch");//音效             
        // Example: watchTime 3 with 3 already watched blocks the click. Before data arrives both
        // values are 0, so every free slot is blocked.
        if(FreeIndex[index]>=FreeCan[index]){
			UIManager.instance.ShowTips("免費次數不足");
			return;
		}
		ADManager.Instance.Play(index,(succ)=>{
			if(succ){
				Dictionary<string,object> param=new Dictionary<string, object>();
				// The server's slot id is one-based, so slot 0 sends id 1.
				param.Add("id",(index+1));
				param.Add("marketLogId",marketLogId);
				JishiService.buyMarketFreeAreaInfo(this,param,(obj)=>{
					if("success" == CommonUtil.getStatus (obj)){
						JsonData jd=(JsonData)obj;
						Debug.Log(jd.ToJson());
						jd=jd["data"]["dropList"];
						UpdateData();
						UIManager.instance.ShowUI("BoxHave_PopUp",null);
						EventCenter.Broadcast<JsonData,JsonData>(eEventType.BOX_HAVE,jd,null);
					}
				});
				 // The ad reload is started right after the request is sent, without waiting for
				 // its response.
				 ADManager.Instance.LoadAD(index);
			}
			else{
				ADManager.Instance.LoadAD(index);
				UIManager.instance.ShowTips("廣告正在加載中");
			}
		});
	}
	/// <summary>
	/// The checks run in order: sold out (marker child 4 shown), then not enough money, and only
	/// then the purchase request.
	/// </summary>
	private void onMoneyKey(int index){
		MusicManager.instance.playEffect("touch");//音效
		if(MoneyKey[index].transform.GetChild(4).gameObject.activeSelf){
			UIManager.instance.ShowTips("已售罄");
			return;
		}
		// Example: price 500 with 300 money shows the not-enough-money tip and sends nothing.
		if(Global_Data.Instance.myMoney<MoneyIndex[index]){
			UIManager.instance.ShowTips("銀兩不足");
			return;
		}
		Dictionary<string,object> param=new Dictionary<string, object>();
		param.Add("generalId",generalId[index]);		
		param.Add("marketLogId",marketLogId);
		JishiService.buyMarketGeneralAreaInfo(this,param,(obj)=>{
			if("success" == CommonUtil.getStatus (obj)){
				JsonData jd=(JsonData)obj;
				Debug.Log(jd.ToJson());			
				// The balance is lowered locally from the stored price, not from the response; the
				// header shows it on the next frame.
				Global_Data.Instance.myMoney-=MoneyIndex[index];
				UpdateData();
				UIManager.instance.ShowUI("BoxHave_PopUp",null);
				EventCenter.Broadcast<JsonData,JsonData>(eEventType.BOX_HAVE,jd["data"]["dropList"],null);
			}
		});
	}


	/// <summary>
	/// Polls every frame, so changes made anywhere to stamina or money show up here.
	/// </summary>
	private void Update(){
		PowerNum.text=Global_Data.Instance.physical.ToString()+"/"+Global_Data.Instance.physicalMax.ToString();
		MoneyNum.text=Global_Data.Instance.myMoney.ToString();
	}
	 
	
	public override void BeginAni()
	{
		 
	
	}
	 
	
	public override void EndAni()
	{
		 
	
	}

	/// <summary>
	/// Runs each time the panel is shown, after Awake has bound the fields, so reopening always
	/// starts on the free tab with fresh data.
	/// </summary>
	private void OnEnable() {
		FreeKuang.SetActive(true);
		MoneyKuang.SetActive(false);
		FreeButton.image.color=new Color(1,1,1,1);
		MoneyButton.image.color=new Color(1,1,1,0.7f);
		UpdateData(); 
	}
	

	/// <summary>
	/// The request is asynchronous; if the status is not success, all arrays and labels keep their
	/// previous values.
	/// </summary>
	private void UpdateData(){
		JishiService.getLastestMarketUserLog(this,null,(obj)=>{
			if("success" == CommonUtil.getStatus (obj)){
				JsonData jd=(JsonData)obj;
				Debug.Log(jd.ToJson());
				// Both user lists are indexed by slot alongside freeAreaInfo, and six entries are
				// read from each free list.
				JsonData watchTimeList=jd["data"]["marketUserLog"]["watchTimeList"];
				JsonData buyTimeList=jd["data"]["marketUserLog"]["buyTimeList"];
				jd=jd["data"]["lastestMarketLog"];
				marketLogId=jd["marketLogId"].ToString();
				for(int i=0;i<6;i++){
					FreeKey[i].transform.GetChild(1).GetComponent<Text>().text=jd["freeAreaInfo"][i]["des"].ToString();
					FreeIndex[i]=int.Parse(watchTimeList[i]["count"].ToString());
					FreeCan[i]=int.Parse(jd["freeAreaInfo"][i]["watchTime"].ToString());
					// Example: watchTime 3 with count 1 shows (2/3).
					FreeKey[i].transform.GetChild(2).GetChild(0).GetComponent<Text>().text="免費次數（"+(FreeCan[i]-FreeIndex[i])+"/"+FreeCan[i]+"）";
					FreeKey[i].transform.GetChild(4).GetComponent<Image>().sprite=ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/JiShi/jishi_"+jd["freeAreaInfo"][i]["type"].ToString());
				
					// The button background turns black once no free watches remain and is red
					// otherwise.
					if(FreeIndex[i]>=FreeCan[i]){
						FreeKey[i].transform.GetChild(2).GetComponent<Image>().sprite=ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/JiShi/jishi_black");
					}else{
						FreeKey[i].transform.GetChild(2).GetComponent<Image>().sprite=ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/JiShi/jishi_red");
					}

					// The paid list may be shorter than six; the free slot is already filled
					// above, so continue only skips the paid part. Example: with 4 generals, paid
					// slots 4 and 5 are hidden.
					if(i>=jd["dropGeneralList"].Count){
						MoneyKey[i].gameObject.SetActive(false);
						continue;
					}else{
						MoneyKey[i].gameObject.SetActive(true);
					}
					 
					MoneyKey[i].transform.GetChild(2).GetChild(0).GetComponent<Text>().text=jd["dropGeneralList"][i]["price"].ToString();
					MoneyIndex[i]=int.Parse(jd["dropGeneralList"][i]["price"].ToString());
					MoneyKey[i].transform.GetChild(3).GetComponent<Text>().text="x"+jd["dropGeneralList"][i]["count"].ToString();

					// Looks up the hero config by generalId, then the portrait layout by matching
					// icon name; the layout gives the image size and offset.
					HeroConfig HC=GameConfigDataBase.GetConfigData<HeroConfig>(jd["dropGeneralList"][i]["generalId"].ToString());
					LieZhuanIconConfig IC=GameConfigDataBase.GetConfigDatas<LieZhuanIconConfig>().Find(a=>a.Icon==HC.icon);
					MoneyKey[i].transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite=ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(HC.icon+"_b");
					MoneyKey[i].transform.GetChild(1).GetChild(0).GetComponent<RectTransform>().sizeDelta=new Vector2(IC.Width,IC.Height);
					// x is Pos2 × 0.3 + 100 (Pos2 200 gives 160); y is kept and z is set to 1.
					MoneyKey[i].transform.GetChild(1).GetChild(0).transform.localPosition=new Vector3(IC.Pos2*0.3f+100,MoneyKey[i].transform.GetChild(1).GetChild(0).transform.localPosition.y,1);
				 
					generalId[i]=int.Parse(jd["dropGeneralList"][i]["generalId"].ToString());
					// A non-zero buy count shows the sold-out marker that onMoneyKey checks.
					if(buyTimeList[i]["count"].ToString()!="0"){
						MoneyKey[i].transform.GetChild(4).gameObject.SetActive(true);
					}else{
						MoneyKey[i].transform.GetChild(4).gameObject.SetActive(false);
					}
				}
			}
		});
	}
	 
}
