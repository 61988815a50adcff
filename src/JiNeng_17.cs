/*
 * Lets the player pick two distinct empty map cells and puts a map buff on both. UseJiNeng shows
 * the selection overlay, marks the eligible cells and parses the buff duration. Touches then
 * arrive through EventCenter at onJiNengTouch while the state is Select. The first valid touch
 * re-marks the remaining cells. The second spends anger, adds the cooldown, plays the portrait
 * animation and creates the buffs, and the first buff's scale-in tween tears the skill down and
 * starts ShowAni. The robot path feeds two random distinct cells straight into onJiNengTouch.
 * RobotCanUse destroys the skill object whenever it returns false.
 */
using System.Collections.Generic;
using DG.Tweening;
using UIFrameWork;
using UnityEngine;

public class JiNeng_17 : JiNeng
{
    /// <summary>
    /// Picks still needed. It starts at 2, so the first valid touch keeps selection open and the
    /// second launches the skill.
    /// </summary>
    int canCreateIndex = 2;

	/// <summary>
	/// Cells chosen so far, in touch order. It is also checked so that the same cell cannot be
	/// picked twice.
	/// </summary>
	List<Map_Button> MBList = new List<Map_Button>();
	/// <summary>
	/// Marker objects shown on selectable cells. They are destroyed after each pick and rebuilt for
	/// the second pick.
	/// </summary>
	List<GameObject> NoChessList = new List<GameObject>();
	int BuffLife;
	int selectType;
	bool isRoboting;
	int RobitIndex;
	GameObject effect;
	bool isFirst;
	Chess MoveHow;



	public override void UseJiNeng()
	{
		War_Data.Instance.WP.JiNengBG.SetActive(true);
        War_Data.Instance.WP.JiNengBG.transform.SetAsLastSibling();



        War_Data.Instance.WP.JiNengBG_AllSelect.SetActive(true);
		War_Data.Instance.WP.JiNengBG_Text.text = myJNC.Guide;

		for (int i = 0; i < War_Data.Instance.Map_ButtonList.Count; i++)
		{
			// A cell qualifies only with a positive Id, no chess on it and an empty BuffList. The
			// robot path and RobotCanUse apply the same test.
			if (War_Data.Instance.Map_ButtonList[i].Id > 0 && 
                !War_Data.Instance.Map_ButtonList[i].HaveChess() &&
                !War_Data.Instance.Map_ButtonList[i].HaveChess()&&
                War_Data.Instance.Map_ButtonList[i].BuffList.Count<=0)
			{
				GameObject Go = GameObject.Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
				Go.transform.position = War_Data.Instance.Map_ButtonList[i].transform.position;
				NoChessList.Add(Go);
			}
		}

		BuffLife = int.Parse(myJNC.Value);
		transform.SetAsLastSibling();
	}

	// Update is called once per frame
	void Update()
	{
		if (jiNengState == JiNengState.Launch)
		{
			// Fades the portrait background while launching. From the value 1 set at launch, it
			// reaches 0 after about one second.
			War_Data.Instance.WP.LiHuiBG.effectFactor -= 1 * Time.deltaTime;
		}
	}
	public override void RobotUseJiNeng()
	{
		isRoboting = true;
		War_Data.Instance.WP.JiNengBG.SetActive(true);
		War_Data.Instance.WP.JiNengBG_AllSelect.SetActive(false);
		List<Map_Button> MapList = War_Data.Instance.Map_ButtonList.FindAll(a => a.Id > 0
							&& !a.HaveChess()
							&& !(a.BuffList.Count > 0));
		int Index = Random.Range(0, MapList.Count);
		int Index2 = Random.Range(0, MapList.Count);
		// RobotCanUse requires at least two eligible cells. This loop needs them to find a second
		// index that differs from the first.
		while (Index == Index2)
		{
			Index2 = Random.Range(0, MapList.Count);
		}

		onJiNengTouch(MapList[Index]);
		onJiNengTouch(MapList[Index2]);
	}



	public override bool RobotCanUse()
	{

		BuffLife = int.Parse(myJNC.Value);
		bool HaveChess2_z = false;



		for (int i = 0; i < War_Data.Instance.ChessList.Count; i++)
		{
			Debug.Log(War_Data.Instance.ChessList[i].Id);
        }

		// Any opposing piece with Id 10 makes the robot skip this skill, whatever the free cells
		// are.
		if (War_Data.Instance.ChessList.FindAll(a=>a.Id==10 && a.isOpponent()).Count>0)
		{
			HaveChess2_z = true;
		}

		if (!HaveChess2_z)
		{
			if (War_Data.Instance.Map_ButtonList.FindAll(a => a.Id > 0
															&& !a.HaveChess()
															&& !(a.BuffList.Count > 0)).Count >= 2)
			{
				return true;

			}
		}
		// On refusal the pending skill object is destroyed and NowJineng is cleared before
		// returning false.
		GameObject.Destroy(War_Data.Instance.WP.NowJineng.gameObject);
		War_Data.Instance.WP.NowJineng = null;
		return false;
	}

	void Awake()
	{
		// Touch and give-up events reach this skill through EventCenter. OnDestroy removes the
		// listeners so a destroyed skill object stops reacting.
		EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
		EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
	}

	private void OnDestroy()
	{
		EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
		EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
	}

	// 取消
	void onGiveUp()
	{
		// Cancelling only works while cells are still being picked.
		if (jiNengState != JiNengState.Select)
			return;
		GameObject.Destroy(War_Data.Instance.WP.NowJineng.gameObject);
		War_Data.Instance.WP.NowJineng = null;
		War_Data.Instance.WP.JiNengBG.SetActive(false);
		if (isFirst)
		{
			War_Data.Instance.WP.StartCoroutine(War_Data.Instance.WP.ShowAni());
		}
	}

	void onJiNengTouch(Map_Button MB)
	{

		Debug.Log("发动！！！！" + MB.Id);
		// Touches are ignored unless the state is Select. The robot path depends on this state
		// too, because it calls this method directly.
		if (jiNengState == JiNengState.Select)
		{
			if (!MB.HaveChess() && MB.BuffList.Count <= 0 && !MBList.Contains(MB))
			{
				// Example: 2 becomes 1 after the first pick, so selection reopens. 1 becomes 0
				// after the second pick, which takes the launch branch.
				canCreateIndex -= 1;
				jiNengState = JiNengState.Launch;
				for (int i = 0; i < NoChessList.Count; i++)
				{
					Destroy(NoChessList[i]);
				}
				NoChessList.Clear();
				MBList.Add(MB);

                if (canCreateIndex > 0)
                {
					jiNengState = JiNengState.Select;
					// Robots pick their cells directly, so no markers are drawn for them.
					if (isRoboting == false)
					{
						for (int i = 0; i < War_Data.Instance.Map_ButtonList.Count; i++)
						{
							if (War_Data.Instance.Map_ButtonList[i].Id > 0 && !War_Data.Instance.Map_ButtonList[i].HaveChess() && War_Data.Instance.Map_ButtonList[i].BuffList.Count <= 0 && !MBList.Contains(War_Data.Instance.Map_ButtonList[i]))
							{
								GameObject Go = GameObject.Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
								Go.transform.position = War_Data.Instance.Map_ButtonList[i].transform.position;
								NoChessList.Add(Go);
							}
						}
					}
				}
				else
				{
					Debug.Log("发动");
					jiNengState = JiNengState.Launch;
					War_Data.Instance.Now_Player.ReduceAnger(myJNC.Power);
					MyWuJiang.AddCd(int.Parse(myJNC.CD));

					War_Data.Instance.WP.JiNengBG.transform.SetAsLastSibling();


					MyWuJiang.transform.SetAsLastSibling();
					War_Data.Instance.WP.LiHui.SetAsLastSibling();

					War_Data.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb( MyWuJiang.Icon);
					War_Data.Instance.WP.LiHuiName.text = myJNC.Name;
					War_Data.Instance.WP.JiNengBG_AllSelect.SetActive(false);
					War_Data.Instance.WP.LiHui.gameObject.SetActive(true);
					War_Data.Instance.WP.LiHuiBG.effectFactor = 1;
					War_Data.Instance.WP.LiHuiImage.transform.localPosition = War_Data.Instance.IconPos[Random.Range(0, War_Data.Instance.IconPos.Length)];
					War_Data.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f, false).SetEase(Ease.OutBack);
					War_Data.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(delegate
					{
						War_Data.Instance.WP.LiHuiName.gameObject.SetActive(true);
						War_Data.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
						War_Data.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(() =>
						{
							GameObject Go = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
							Go.transform.position = new Vector3(War_Data.Instance.WP.LiHuiName.transform.position.x, War_Data.Instance.WP.LiHuiName.transform.position.y - 2, 0);
							GameObject.Destroy(Go, 1);

							War_Data.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
							{
								War_Data.Instance.WP.LiHuiNameBG.fillAmount = 0;
								War_Data.Instance.WP.LiHuiName.gameObject.SetActive(false);
								War_Data.Instance.WP.LiHui.transform.localScale = Vector3.one;
								War_Data.Instance.WP.LiHui.gameObject.SetActive(false);
								MusicManager.instance.playEffect("lusu", 0);
								// Each chosen cell gets a type 4 buff whose effect scales in from
								// zero over 0.8 s. Only the first cell's tween carries the
								// teardown, and every tween has the same length, so cleanup comes
								// when the scale-ins finish.
								for (int i = 0; i < MBList.Count; i++)
								{
									Buff B = MapBuffFactory.PKCreateMB(MBList[i], 4, myJNC.Info, BuffLife.ToString());
									if (B != null)
									{
										MBList[i].BuffList.Add(B);
									}
									B.buff_effect.transform.localScale = Vector3.zero;
									if (i == 0)
									{
										B.buff_effect.transform.DOScale(1, 0.8f).SetEase(Ease.OutBack).OnComplete(() =>
										{
											GameObject.Destroy(effect);
											GameObject.Destroy(War_Data.Instance.WP.NowJineng.gameObject);
											War_Data.Instance.WP.NowJineng = null;
											War_Data.Instance.WP.JiNengBG.SetActive(false);

											War_Data.Instance.WP.StartCoroutine(War_Data.Instance.WP.ShowAni());
										});
									}
									else
										B.buff_effect.transform.DOScale(1, 0.8f).SetEase(Ease.OutBack);
								}

							});

						});
					});
				}
			}
			else
			{
				UIManager.instance.ShowTips("請選空白位置釋放技能");
			}
		}
	}


	/// <summary>
	/// Returns the point the given fraction of the way from start to end. Example: start (0,0,0),
	/// end (4,0,0) and percent 0.5 give (2,0,0). When start equals end, the result is start.
	/// </summary>
	Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
	{
		var dir = (end - start).normalized;
		float  dis = Vector3.Distance(start, end);
		return dir * (dis * percent) + start;
	}
}
