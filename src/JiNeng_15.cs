/*
 * Runs a multi-target skill that puts a timed buff on several chosen enemy pieces. UseJiNeng or
 * RobotCanUse parses the buff life and the number of picks from myJNC.Value. Each accepted touch
 * while in the Select state adds a distinct enemy cell to SelectList. The final pick pays the
 * cost, plays the portrait intro and, in the last callback, creates one buff per selected piece
 * before closing the skill. onGiveUp cancels only while still selecting.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class JiNeng_15 : JiNeng
{
	/// <summary>
	/// Picks still needed. It counts down with each accepted touch, and launch happens when it
	/// reaches zero.
	/// </summary>
	private int canCreateIndex;

	private int BuffLife;

	private int selectType;

	private bool isRoboting;

	private int RobitIndex;

	private GameObject effect;

	private bool isFirst;

	private Chess MoveHow;

	/// <summary>
	/// Cells chosen so far. Duplicates are rejected, so each piece gets at most one buff.
	/// </summary>
	private List<Map_Button> SelectList = new List<Map_Button>();

	public override void UseJiNeng()
	{
		Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(value: true);
		Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(value: true);
		Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
		Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
		List<Chess> enemies = Singleton<War_Data>.Instance.ChessList.FindAll((Chess a) => a.isOpponent());
		for (int i = 0; i < enemies.Count; i++)
		{
			enemies[i].transform.SetAsLastSibling();
		}
		// Field 1 is the number of targets and field 0 is the buff life, which is later passed to
		// the buff factory as a string.
		string[] values = myJNC.Value.Split('|');
		canCreateIndex = int.Parse(values[1]);
		BuffLife = int.Parse(values[0]);
	}

	private void Update()
	{
		if (jiNengState == JiNengState.Launch)
		{
			Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1f * Time.deltaTime;
		}
	}

	public override void RobotUseJiNeng()
	{
		isRoboting = true;
		List<Chess> enemies = Singleton<War_Data>.Instance.ChessList.FindAll((Chess a) => a.isOpponent());
		List<int> picked = new List<int>();
		// The first index is added before the loop, so at least one target is always picked even
		// if canCreateIndex is 0 or 1.
		picked.Add(Random.Range(0, enemies.Count));
		// RobotCanUse has checked that at least canCreateIndex opponents stand on the board.
		while (picked.Count < canCreateIndex)
		{
			int pick = Random.Range(0, enemies.Count);
			// Rerolls until the index is new, so the picks are distinct.
			while (picked.Contains(pick))
			{
				pick = Random.Range(0, enemies.Count);
			}
			picked.Add(pick);
		}
		for (int i = 0; i < picked.Count; i++)
		{
			onJiNengTouch(enemies[picked[i]].MB);
		}
	}

	public override bool RobotCanUse()
	{
		string[] values = myJNC.Value.Split('|');
		canCreateIndex = int.Parse(values[1]);
		BuffLife = int.Parse(values[0]);
		// Counts the enemy pieces the selection loop above draws from.
		if (Singleton<War_Data>.Instance.ChessList.FindAll((Chess a) => a.isOpponent()).Count >= canCreateIndex)
		{
			return true;
		}
		// Too few enemies: the active skill object is removed and the slot is cleared before
		// returning false.
		Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
		Singleton<War_Data>.Instance.WP.NowJineng = null;
		return false;
	}

	private void Awake()
	{
		EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
		EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
	}

	private void OnDestroy()
	{
		EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
		EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
	}

	private void onGiveUp()
	{
		// Cancelling is ignored once the skill has launched.
		if (jiNengState != JiNengState.Select)
		{
			return;
		}
		Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
		Singleton<War_Data>.Instance.WP.NowJineng = null;
		Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(value: false);
		if (isFirst)
		{
			Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
		}
	}

	private void onJiNengTouch(Map_Button MB)
	{
		Debug.Log("发动！！！！");
		if (jiNengState != JiNengState.Select)
		{
			return;
		}
		// Only an enemy piece not yet chosen counts as a pick. Anything else shows the tip below.
		if (MB.HaveChess() && MB.chess.isOpponent() && !SelectList.Contains(MB))
		{
			canCreateIndex--;
			SelectList.Add(MB);
			// Moves the chosen piece to the front of its sibling order so it draws behind the
			// enemies that UseJiNeng raised. After buffing it is moved back to the end.
			MB.chess.transform.SetAsFirstSibling();
			// The last pick triggers launch. Anger and cooldown are spent here, not when the first
			// piece is chosen.
			if (canCreateIndex <= 0)
			{
				Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
				MyWuJiang.AddCd(int.Parse(myJNC.CD));
				jiNengState = JiNengState.Launch;
				Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(value: true);
				Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
				Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(value: false);
				Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
				Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
				Debug.Log(MyWuJiang.Icon);
				Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
				Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(value: true);
				Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1f;
				Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
				Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
				Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1f, 0.3f).SetDelay(0.3f).OnComplete(delegate
				{
					Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(value: true);
					Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2f, 2f, 2f);
					Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1f, 0.3f).SetEase(Ease.OutCubic).OnComplete(delegate
					{
						GameObject obj = Object.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
						obj.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2f, 0f);
						Object.Destroy(obj, 1f);
						Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0f, 0.2f).SetDelay(0.7f).OnComplete(delegate
						{
							Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0f;
							Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(value: false);
							Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
							Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(value: false);
							MusicManager.instance.playEffect("daqiao");
							for (int j = 0; j < SelectList.Count; j++)
							{
								// Creates the buff from type 3, myJNC.Info and the buff life. A
								// null result adds nothing, but the piece is still moved back to
								// the end of its siblings.
								Buff buff = MapBuffFactory.PKCreateChess(SelectList[j].chess, 3, myJNC.Info, BuffLife.ToString());
								if (buff != null)
								{
									SelectList[j].chess.BuffList.Add(buff);
								}
								SelectList[j].chess.transform.SetAsLastSibling();
							}
							// After all buffs are placed, the skill object is removed, the overlay
							// is hidden and ShowAni starts.
							Object.Destroy(effect);
							Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
							Singleton<War_Data>.Instance.WP.NowJineng = null;
							Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(value: false);
							Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
						});
					});
				});
			}
		}
		else
		{
			// Shown for empty cells, friendly pieces and cells picked twice.
			UIFrameWork.UIManager.instance.ShowTips("請選敵方棋子釋放技能");
		}
	}

	private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
	{
		// Interpolates a fraction of the way from start to end. For example, percent 0.25 from
		// (0,0,0) to (8,0,0) gives (2,0,0).
		Vector3 normalized = (end - start).normalized;
		float distance = Vector3.Distance(start, end);
		return normalized * (distance * percent) + start;
	}
}
