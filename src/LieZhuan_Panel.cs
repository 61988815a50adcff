/*
 * Drives a two-level stage-select screen: a row of eight chapter buttons, and for the chosen
 * chapter and difficulty a horizontally scrolling strip of stages. The stage strip reuses nine
 * pooled LieZhuan_Button children. onValueChanged moves buttons from one end to the other and
 * refills them from LiezhuanList. Update scales each button by its distance from the centre and,
 * after the pointer is released, eases the scroll onto the largest one. Chapter unlocks arrive
 * through the ON_LIEZHUAN_UPDATE event, and picking a chapter or difficulty asks the server for
 * progress before GetLevelList lays out the strip; the challenge button sends the centred stage to
 * the server and opens War_Panel, leaving its level and id in War_Data for the return handled by
 * OnUpdate.
 */
using System;
using System.Collections.Generic;
using Coffee.UIEffects;
using DG.Tweening;
using Jump.Service;
using Jump.Tool;
using LitJson;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

public class LieZhuan_Panel : BaseUI
{
	private Transform PageView;

	private ScrollRect NewPageView;

	private RectTransform mContentRect;

	private Transform MiddlePoint;

	public List<LieZhuanConfig> LiezhuanList;

	/// <summary>
	/// Index in LiezhuanList of the rightmost pooled button; with nine pooled buttons it starts at
	/// 8, and GetLevelList resets it to that.
	/// </summary>
	private int lastIndex = 8;

	public float itemWidth = 462f;

	public float itemJiange = 40f;

	/// <summary>
	/// Index in LiezhuanList of the leftmost pooled button; it and lastIndex always move together,
	/// staying eight apart.
	/// </summary>
	private int firstIndex;

	public int datasNum;

	/// <summary>
	/// Pooled stage buttons ordered left to right; onValueChanged rotates this order as buttons are
	/// recycled, so a position in this list is not a stage index.
	/// </summary>
	public List<LieZhuan_Button> LieZhuanButtonList = new List<LieZhuan_Button>();

	public int NowIndex;

	private Button Back;

	private Button BuZhen;

	private Button TiaoZhan;

	private Button[] DifficultyBtn = new Button[3];

	/// <summary>
	/// Zero-based selected difficulty; the config filter and the server requests use
	/// DifficultyIndex + 1.
	/// </summary>
	private int DifficultyIndex;

	private int sectionIndex;

	private ScrollRect BookPageView;

	private Button[] BookButton = new Button[8];

	private Text[] BookName = new Text[8];

	private float startPoitios;

	private float curretPosition = -1f;

	/// <summary>
	/// Normalized scroll position that Update eases toward; -1 means no target has been chosen
	/// since the last release.
	/// </summary>
	private float targethorizontal = -1f;

	/// <summary>
	/// Seconds left before snapping starts after a release.
	/// </summary>
	private float UpTimeIndex;

	private bool isDown;

	/// <summary>
	/// Interpolation factor for the snap, grown by half of each frame's delta time.
	/// </summary>
	private float startTime;

	private string[] zhangName = new string[8] { "呂布傳", "曹操傳", "司馬傳", "劉備傳", "關羽傳", "諸葛傳", "趙雲傳", "孫權傳" };

	/// <summary>
	/// Server levelList for the current chapter and difficulty, with a level and a score per
	/// recorded stage.
	/// </summary>
	private JsonData JinDuData;

	/// <summary>
	/// Held while the enter-level request is pending so that book and challenge clicks are ignored.
	/// </summary>
	private bool AniLock;

	private int MoveIdex;

	private int MoveNum;

	private int LeftOrRight = 1;

	private int exIndex;

	private float MoveTime;

	public override void BeginAni()
	{
	}

	public override void EndAni()
	{
	}

	private void Start()
	{
	}

	/// <summary>
	/// Marks the panel as a normal, translucent form and wires every button once; the copies of j
	/// and k give each click closure its own index.
	/// </summary>
	private void Awake()
	{
		currentUIType.type = UIFormType.Normal;
		currentUIType.mode = UIFormShowMode.Normal;
		currentUIType.lucenyType = UIFormLucenyType.Lucency;
		Back = UnityHelper.Find(base.transform, "Back").GetComponent<Button>();
		Back.onClick.AddListener(onClose);
		BuZhen = UnityHelper.Find(base.transform, "BuZhen").GetComponent<Button>();
		BuZhen.onClick.AddListener(onBuZhen);
		PageView = UnityHelper.Find(base.transform, "PageView");
		NewPageView = UnityHelper.Find(base.transform, "NewPageView").GetComponent<ScrollRect>();
		NewPageView.onValueChanged.AddListener(onValueChanged);
		mContentRect = NewPageView.content.transform.GetComponent<RectTransform>();
		MiddlePoint = UnityHelper.Find(base.transform, "MiddlePoint");
		for (int i = 0; i < 9; i++)
		{
			LieZhuan_Button LZBtn = NewPageView.content.GetChild(i).gameObject.AddComponent<LieZhuan_Button>();
			LZBtn.onClick.AddListener(delegate
			{
				onClickLieZhuan_Button(LZBtn);
			});
			LZBtn.name = i.ToString();
		}
		TiaoZhan = UnityHelper.Find(base.transform, "TiaoZhan").GetComponent<Button>();
		TiaoZhan.onClick.AddListener(onTiaoZhan);
		for (int j = 0; j < 3; j++)
		{
			// Difficulty buttons are found by the names D1 to D3, and the selected one is tinted
			// gray.
			DifficultyBtn[j] = UnityHelper.Find(base.transform, "D" + (j + 1)).GetComponent<Button>();
			if (j == DifficultyIndex)
			{
				DifficultyBtn[j].image.color = Color.gray;
			}
			else
			{
				DifficultyBtn[j].image.color = Color.white;
			}
			int index = j;
			DifficultyBtn[j].onClick.AddListener(delegate
			{
				onDifficultyBtn(index);
			});
		}
		BookPageView = UnityHelper.Find(base.transform, "BookPageView").GetComponent<ScrollRect>();
		for (int k = 0; k < 8; k++)
		{
			BookButton[k] = BookPageView.content.GetChild(k).GetComponent<Button>();
			// Child 0 of a book button holds its label, and child 2 is the lock cover that
			// OnLiezhuanUpdate toggles.
			BookName[k] = BookButton[k].transform.GetChild(0).GetComponent<Text>();
			int index = k;
			BookButton[k].onClick.AddListener(delegate
			{
				onBookButton(index);
			});
		}
		EventCenter.AddListener<string, string>(eEventType.ON_UPDATE, OnUpdate);
		EventCenter.AddListener<JsonData>(eEventType.ON_LIEZHUAN_UPDATE, OnLiezhuanUpdate);
	}

	private void OnEnable()
	{
	}

	/// <summary>
	/// Scales each pooled button by the distance of its world x from zero: scale = 2.2 - |x| / 5,
	/// floored at 1. So x = 0 gives 2.2, x = 3 gives 1.6, and anything beyond 6 stays at 1.
	/// </summary>
	private void Update()
	{
		if (!NewPageView.gameObject.activeSelf || LieZhuanButtonList.Count <= 0)
		{
			return;
		}
		for (int j = 0; j < LieZhuanButtonList.Count; j++)
		{
			float distance = Mathf.Abs(LieZhuanButtonList[j].transform.position.x);
			float scale = 2.2f - distance / 5f;
			if (scale < 1f)
			{
				scale = 1f;
			}
			LieZhuanButtonList[j].transform.localScale = new Vector3(scale, scale, scale);
		}
		// Snapping waits until the pointer is up and the 0.2 second delay set on release has run
		// out.
		if (!isDown)
		{
			UpTimeIndex -= Time.deltaTime;
			if (UpTimeIndex <= 0f)
			{
				UpTimeIndex = 0f;
				if (targethorizontal < 0f)
				{
					// The largest button is the one nearest the centre; its config id is then
					// looked up in LiezhuanList, because pool order differs from stage order.
					int index = 0;
					float x = LieZhuanButtonList[0].transform.localScale.x;
					for (int i = 1; i < LieZhuanButtonList.Count; i++)
					{
						if (LieZhuanButtonList[i].transform.localScale.x > x)
						{
							x = LieZhuanButtonList[i].transform.localScale.x;
							index = i;
						}
					}
					index = LiezhuanList.FindIndex((LieZhuanConfig a) => a.Id == LieZhuanButtonList[index].nowLieZhuanConfig.Id);
					// itemWidth cancels, so the target is index / (datasNum - 1); with 10 stages,
					// index 4 gives 4/9, about 0.44.
					targethorizontal = itemWidth * index / (itemWidth * (datasNum - 1));
				}
				startTime += Time.deltaTime * 0.5f;
				// Lerps from the current position with a growing factor, so the strip lands on the
				// target once startTime reaches 1, two seconds after snapping begins.
				NewPageView.horizontalNormalizedPosition = Mathf.Lerp(NewPageView.horizontalNormalizedPosition, targethorizontal, startTime);
			}
		}
		if (Input.GetMouseButtonDown(0))
		{
			isDown = true;
		}
		if (Input.GetMouseButtonUp(0))
		{
			// A release restarts the delay and clears the target, so the next snap picks whichever
			// button is centred at that moment.
			UpTimeIndex = 0.2f;
			isDown = false;
			targethorizontal = -1f;
			startTime = 0f;
		}
	}

	/// <summary>
	/// Recycles the pooled buttons as the content scrolls; each button sits at 1300 + stage index *
	/// itemWidth in content space.
	/// </summary>
	private void onValueChanged(Vector2 call)
	{
		if (LieZhuanButtonList.Count <= 0)
		{
			return;
		}
		// Scrolling left past the second slot moves the leftmost button to just after lastIndex,
		// until lastIndex reaches the final stage. Example: with itemWidth 462 and firstIndex 0,
		// once content x drops below -462 the first button becomes stage 9 at 1300 + 9 * 462 =
		// 5458.
		while (!(0f - mContentRect.anchoredPosition.x <= (firstIndex + 1) * itemWidth) && lastIndex != datasNum - 1)
		{
			LieZhuan_Button lieZhuan_Button = LieZhuanButtonList[0];
			RectTransform rect = lieZhuan_Button.GetComponent<RectTransform>();
			LieZhuanButtonList.RemoveAt(0);
			LieZhuanButtonList.Add(lieZhuan_Button);
			rect.anchoredPosition = new Vector2(1300f + (lastIndex + 1) * itemWidth, 0f);
			firstIndex++;
			lastIndex++;
			lieZhuan_Button.name = lastIndex.ToString();
			lieZhuan_Button.transform.SetAsLastSibling();
			lieZhuan_Button.transform.GetChild(0).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("LiHui/" + LiezhuanList[lastIndex].Icon);
			lieZhuan_Button.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = LiezhuanList[lastIndex].Name;
			lieZhuan_Button.nowLieZhuanConfig = LiezhuanList[lastIndex];
			// A stage is open with stars when Id - 1 is below the progress count plus 1000 per
			// difficulty step. The id just after that is open with no stars, and any later stage
			// is grayed. With difficulty index 0 and 3 entries, ids 1 to 3 show stars, id 4 is
			// open, and id 5 onward is gray.
			if (lieZhuan_Button.nowLieZhuanConfig.Id - 1 < JinDuData.Count + 1000 * DifficultyIndex)
			{
				lieZhuan_Button.transform.GetChild(0).GetComponent<UIEffect>().effectMode = EffectMode.None;
				for (int i = 0; i < JinDuData.Count; i++)
				{
					// Stars come from the progress entry whose level equals the stage id; its
					// score gives how many of the three star children under child 2 are lit.
					if (int.Parse(JinDuData[i]["level"].ToString()) == lieZhuan_Button.nowLieZhuanConfig.Id)
					{
						for (int j = 0; j < 3; j++)
						{
							if (j < int.Parse(JinDuData[i]["score"].ToString()))
							{
								lieZhuan_Button.transform.GetChild(2).GetChild(j).gameObject.SetActive(true);
							}
							else
							{
								lieZhuan_Button.transform.GetChild(2).GetChild(j).gameObject.SetActive(false);
							}
						}
						break;
					}
				}
			}
			else
			{
				if (lieZhuan_Button.nowLieZhuanConfig.Id == JinDuData.Count + 1 + 1000 * DifficultyIndex)
				{
					lieZhuan_Button.transform.GetChild(0).GetComponent<UIEffect>().effectMode = EffectMode.None;
				}
				else
				{
					lieZhuan_Button.transform.GetChild(0).GetComponent<UIEffect>().effectMode = EffectMode.Grayscale;
				}
				for (int k = 0; k < 3; k++)
				{
					lieZhuan_Button.transform.GetChild(2).GetChild(k).gameObject.SetActive(false);
				}
			}
		}
		// Scrolling right moves the rightmost button in front of firstIndex until stage 0 is back,
		// using the same unlock rule.
		while (-mContentRect.anchoredPosition.x < 1300f + firstIndex * itemWidth && firstIndex != 0)
		{
			LieZhuan_Button lieZhuan_Button = LieZhuanButtonList[LieZhuanButtonList.Count - 1];
			RectTransform rect = lieZhuan_Button.GetComponent<RectTransform>();
			LieZhuanButtonList.RemoveAt(LieZhuanButtonList.Count - 1);
			LieZhuanButtonList.Insert(0, lieZhuan_Button);
			rect.anchoredPosition = new Vector2(1300f + (firstIndex - 1) * itemWidth, 0f);
			firstIndex--;
			lastIndex--;
			lieZhuan_Button.name = firstIndex.ToString();
			lieZhuan_Button.transform.SetAsFirstSibling();
			lieZhuan_Button.transform.GetChild(0).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("LiHui/" + LiezhuanList[firstIndex].Icon);
			lieZhuan_Button.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = LiezhuanList[firstIndex].Name;
			lieZhuan_Button.nowLieZhuanConfig = LiezhuanList[firstIndex];
			if (lieZhuan_Button.nowLieZhuanConfig.Id - 1 < JinDuData.Count + 1000 * DifficultyIndex)
			{
				lieZhuan_Button.transform.GetChild(0).GetComponent<UIEffect>().effectMode = EffectMode.None;
				for (int l = 0; l < JinDuData.Count; l++)
				{
					// After Insert(0), this list entry is the button that was just moved.
					if (int.Parse(JinDuData[l]["level"].ToString()) == LieZhuanButtonList[0].nowLieZhuanConfig.Id)
					{
						for (int m = 0; m < 3; m++)
						{
							if (m < int.Parse(JinDuData[l]["score"].ToString()))
							{
								lieZhuan_Button.transform.GetChild(2).GetChild(m).gameObject.SetActive(true);
							}
							else
							{
								lieZhuan_Button.transform.GetChild(2).GetChild(m).gameObject.SetActive(false);
							}
						}
						break;
					}
				}
				continue;
			}
			if (lieZhuan_Button.nowLieZhuanConfig.Id == JinDuData.Count + 1 + 1000 * DifficultyIndex)
			{
				lieZhuan_Button.transform.GetChild(0).GetComponent<UIEffect>().effectMode = EffectMode.None;
			}
			else
			{
				lieZhuan_Button.transform.GetChild(0).GetComponent<UIEffect>().effectMode = EffectMode.Grayscale;
			}
			for (int n = 0; n < 3; n++)
			{
				lieZhuan_Button.transform.GetChild(2).GetChild(n).gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A click on the difficulty already selected is ignored; otherwise the three buttons are
	/// retinted and the strip reloads, centring on the next stage.
	/// </summary>
	private void onDifficultyBtn(int index)
	{
		if (index != DifficultyIndex)
		{
			DifficultyIndex = index;
			for (int i = 0; i < 3; i++)
			{
				if (i == DifficultyIndex)
				{
					DifficultyBtn[i].image.color = Color.gray;
				}
				else
				{
					DifficultyBtn[i].image.color = Color.white;
				}
			}
			GetLevelList(true);
		}
	}

	/// <summary>
	/// Relabels all eight chapters and locks them, then unlocks each chapter listed in sectionList;
	/// section numbers are 1-based, so section 1 maps to BookButton[0].
	/// </summary>
	private void OnLiezhuanUpdate(JsonData data)
	{
		data = data["data"]["sectionList"];
		for (int i = 0; i < zhangName.Length; i++)
		{
			BookName[i].text = zhangName[i];
			BookButton[i].transform.GetChild(2).gameObject.SetActive(true);
		}
		for (int j = 0; j < data.Count; j++)
		{
			BookButton[int.Parse(data[j]["section"].ToString()) - 1].transform.GetChild(2).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A visible lock cover blocks entry. Otherwise the server is told which 1-based section is
	/// entered, and sectionIndex is stored and the strip loaded only on success.
	/// </summary>
	private void onBookButton(int index)
	{
		if (AniLock)
		{
			return;
		}
		if (BookButton[index].transform.GetChild(2).gameObject.activeSelf)
		{
			UIManager.instance.ShowTips("該列傳尚未解鎖");
			return;
		}
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("section", index + 1);
		LevelService.LieZhuanEnterSection(this, parameters, delegate(object obj)
		{
			if ("success" == CommonUtil.getStatus(obj))
			{
				UnityEngine.Debug.Log(((JsonData)obj).ToJson());
				sectionIndex = index + 1;
				GetLevelList(true);
			}
		});
	}

	/// <summary>
	/// Runs when this panel is shown again. Coming from results centres on War_Data.liezhuanLevel,
	/// coming from battle centres the next stage, and any other source page reloads nothing.
	/// </summary>
	private void OnUpdate(string pageName, string comePageName)
	{
		if (pageName == GetType().ToString() && !(comePageName == "Main_Panel"))
		{
			if (comePageName == "LieZhuanResults_Panel")
			{
				GetLevelList(false);
			}
			else if (comePageName == "War_Panel")
			{
				GetLevelList(true);
			}
		}
	}

	/// <summary>
	/// isDown stays true while the request is pending, so Update does not snap the old strip. The
	/// strip is flattened to zero y scale and grows back to full size over half a second once the
	/// data arrives.
	/// </summary>
	private void GetLevelList(bool inNew)
	{
		isDown = true;
		LieZhuanButtonList.Clear();
		NewPageView.horizontalNormalizedPosition = 0f;
		targethorizontal = 0f;
		firstIndex = 0;
		lastIndex = 8;
		NewPageView.gameObject.SetActive(true);
		BookPageView.gameObject.SetActive(false);
		NewPageView.transform.localScale = new Vector3(1f, 0f, 1f);
		// Stages for the chosen chapter and difficulty, in config order; the first nine fill the
		// pool, so the list needs at least nine entries.
		LiezhuanList = GameConfigDataBase.GetConfigDatas<LieZhuanConfig>().FindAll((LieZhuanConfig a) => a.Difficulty == DifficultyIndex + 1 && a.ChapterId == sectionIndex);
		UnityEngine.Debug.Log("多少關" + LiezhuanList.Count);
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("type", 2);
		parameters.Add("section", sectionIndex);
		parameters.Add("difficulty", DifficultyIndex + 1);
		LevelService.LieZhuanGetLevelList(this, parameters, delegate(object obj)
		{
			if ("success" == CommonUtil.getStatus(obj))
			{
				JsonData jsonData = (JsonData)obj;
				UnityEngine.Debug.Log(jsonData.ToJson());
				jsonData = jsonData["data"]["levelList"];
				JinDuData = jsonData;
				datasNum = LiezhuanList.Count;
				// Content width holds the 1300 lead-in, one slot per stage, and two extra slots
				// less one gap; 10 stages give 1300 + 924 - 40 + 4620 = 6804.
				mContentRect.sizeDelta = new Vector2(1300f + itemWidth * 2f - itemJiange + itemWidth * datasNum, mContentRect.sizeDelta.y);
				for (int i = 0; i < 9; i++)
				{
					LieZhuan_Button button = NewPageView.content.GetChild(i).gameObject.GetComponent<LieZhuan_Button>();
					button.name = i.ToString();
					button.GetComponent<RectTransform>().anchoredPosition = new Vector2(1300f + i * itemWidth, 0f);
					LieZhuanButtonList.Add(button);
				}
				int maxLevel = 0;
				for (int j = 0; j < LieZhuanButtonList.Count; j++)
				{
					LieZhuanButtonList[j].transform.GetChild(0).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("LiHui/" + LiezhuanList[j].Icon);
					LieZhuanButtonList[j].transform.GetChild(1).GetChild(0).GetComponent<Text>().text = LiezhuanList[j].Name;
					LieZhuanButtonList[j].nowLieZhuanConfig = LiezhuanList[j];
					// At first, any of the first jsonData.Count slots whose entry has a score is
					// opened and feeds maxLevel; the rest are grayed, and all stars are cleared.
					if (j < jsonData.Count && CommonUtil.hasKey(jsonData[j], "score"))
					{
						int level = GameConfigDataBase.GetConfigData<LieZhuanConfig>(jsonData[j]["level"].ToString()).Level;
						if (level > maxLevel)
						{
							maxLevel = level;
						}
						LieZhuanButtonList[j].transform.GetChild(0).GetComponent<UIEffect>().effectMode = EffectMode.None;
					}
					else
					{
						LieZhuanButtonList[j].transform.GetChild(0).GetComponent<UIEffect>().effectMode = EffectMode.Grayscale;
					}
					for (int k = 0; k < 3; k++)
					{
						LieZhuanButtonList[j].transform.GetChild(2).GetChild(k).gameObject.SetActive(false);
					}
				}
				if (inNew)
				{
					// maxLevel is the highest cleared level number. While it is below the stage count
					// it doubles as the 0-based index of the next stage. Otherwise the view clamps
					// to the last stage, and it shows the first stage when nothing has been
					// cleared. For example, 10 stages with level 4 cleared centres index 4, the
					// fifth stage.
					NowIndex = ((maxLevel != 0) ? ((maxLevel < LiezhuanList.Count) ? maxLevel : (maxLevel - 1)) : 0);
				}
				else
				{
					// After results, the stored level in War_Data is used directly as the index to
					// centre.
					NowIndex = Singleton<War_Data>.Instance.liezhuanLevel;
				}
				targethorizontal = itemWidth * NowIndex / (itemWidth * (datasNum - 1));
				isDown = false;
				// Then each progress entry whose stage is currently pooled is opened and gets
				// stars for its score; an entry without a score lights none.
				for (int k = 0; k < jsonData.Count; k++)
				{
					int Id = int.Parse(jsonData[k]["level"].ToString());
					LieZhuan_Button lieZhuan_Button = LieZhuanButtonList.Find((LieZhuan_Button a) => a.nowLieZhuanConfig.Id == Id);
					if (!(lieZhuan_Button == null))
					{
						lieZhuan_Button.transform.GetChild(0).GetComponent<UIEffect>().effectMode = EffectMode.None;
						for (int star = 0; star < 3; star++)
						{
							if (CommonUtil.hasKey(jsonData[k], "score") && star < int.Parse(jsonData[k]["score"].ToString()))
							{
								lieZhuan_Button.transform.GetChild(2).GetChild(star).gameObject.SetActive(true);
							}
							else
							{
								lieZhuan_Button.transform.GetChild(2).GetChild(star).gameObject.SetActive(false);
							}
						}
					}
				}
				NewPageView.transform.DOScale(1f, 0.5f);
			}
		});
	}

	/// <summary>
	/// Challenges the stage on the largest, centred button. A grayed stage, or a lineup with no
	/// ShangZhenIndex entry above zero, is refused with a tip before any request is sent.
	/// </summary>
	private void onTiaoZhan()
	{
		if (AniLock)
		{
			return;
		}
		int index = 0;
		float x = LieZhuanButtonList[0].transform.localScale.x;
		for (int i = 1; i < LieZhuanButtonList.Count; i++)
		{
			if (LieZhuanButtonList[i].transform.localScale.x > x)
			{
				x = LieZhuanButtonList[i].transform.localScale.x;
				index = i;
			}
		}
		LieZhuan_Button LZBtn = LieZhuanButtonList[index];
		if (LZBtn == null)
		{
			UnityEngine.Debug.Log("没找到列传信息");
			return;
		}
		if (LZBtn.transform.GetChild(0).GetComponent<UIEffect>().effectMode == EffectMode.Grayscale)
		{
			UIManager.instance.ShowTips("該列傳未解鎖");
			return;
		}
		if (Singleton<War_Data>.Instance.ShangZhenIndex.FindAll((int a) => a > 0).Count == 0)
		{
			UIManager.instance.ShowTips("當前上陣武將數為0");
			return;
		}
		// Level and id are stored before the request, so that OnUpdate and the battle can find
		// this stage afterwards.
		Singleton<War_Data>.Instance.liezhuanLevel = LZBtn.nowLieZhuanConfig.Level;
		Singleton<War_Data>.Instance.liezhuanId = LZBtn.nowLieZhuanConfig.Id;
		AniLock = true;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("type", 2);
		parameters.Add("level", LZBtn.nowLieZhuanConfig.Level);
		parameters.Add("section", LZBtn.nowLieZhuanConfig.ChapterId);
		parameters.Add("difficulty", LZBtn.nowLieZhuanConfig.Difficulty);
		LevelService.LieZhuanEnterLevel(this, parameters, delegate(object obj)
		{
			if ("success" == CommonUtil.getStatus(obj))
			{
				JsonData data = (JsonData)obj;
				UnityEngine.Debug.Log(data.ToJson());
				// On success, the stage's Spend is taken from physical, the server log id is kept
				// for the battle, and War_Panel opens with this panel as its source.
				Global_Data.Instance.physical -= int.Parse(LZBtn.nowLieZhuanConfig.Spend);
				Singleton<War_Data>.Instance.liezhuanLogId = data["data"]["levelLogInfo"]["levelLogId"].ToString();
				UIManager.instance.ShowUIasy("War_Panel", delegate
				{
					EventCenter.Broadcast(eEventType.LIEZHUANGAME_INFO, LZBtn.nowLieZhuanConfig, 1);
				}, "LieZhuan_Panel");
			}
			// The lock is released whatever the response status.
			AniLock = false;
		});
	}

	private void onClickLieZhuan_Button(LieZhuan_Button LZBtn)
	{
	}

	/// <summary>
	/// Back steps from the stage strip to the chapter list, and from the chapter list to
	/// Main_Panel.
	/// </summary>
	private void onClose()
	{
		if (NewPageView.gameObject.activeSelf)
		{
			NewPageView.gameObject.SetActive(false);
			BookPageView.gameObject.SetActive(true);
		}
		else
		{
			UIManager.instance.ShowUIasy("Main_Panel", delegate
			{
			}, "LieZhuan_Panel");
		}
	}

	/// <summary>
	/// Opens the lineup panel, then tells it through ON_UPDATE that it came from this panel.
	/// </summary>
	private void onBuZhen()
	{
		UIManager.instance.ShowUIasy("BuZhen_Panel", delegate
		{
			EventCenter.Broadcast(eEventType.ON_UPDATE, "BuZhen_Panel", "LieZhuan_Panel");
		}, "LieZhuan_Panel");
	}
}
