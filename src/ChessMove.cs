/*
 * Lets the player drag a recruit piece from its home spot onto the board. Pressing starts the
 * drag, Update moves the piece with the pointer in canvas space, and release looks for the nearest
 * tile with a positive Id. If that tile is within 0.85 units, the drop is checked for Power, the
 * soldier cap, an occupied tile and tutorial rules, and then WP.CreateOnePKChessMove is asked to
 * place the piece there. Whatever happens, the dragged piece then goes back to SoldierChessPos,
 * which Start records.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UIFrameWork;
using System;
public class ChessMove : Chess, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{//棋子移动
    public bool beTouch = false;

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        beTouch = true;
        // Moving the piece last among its siblings makes it draw on top of the other UI while
        // dragged.
        transform.SetAsLastSibling();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Linear search for the closest tile; tiles with Id 0 or less are skipped.
        Map_Button MBTarget = null;
        float distanceToChess = 0;
        for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
        {
            if (Singleton<War_Data>.Instance.Map_ButtonList[i].Id > 0)
            {
                if (MBTarget == null)
                {
                    MBTarget = Singleton<War_Data>.Instance.Map_ButtonList[i];
                    distanceToChess = Vector3.Distance(this.transform.position, MBTarget.transform.position);
                }
                else
                {
                    float tmpDis = Vector3.Distance(transform.position, Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position);
                    if (tmpDis < distanceToChess)
                    {
                        distanceToChess = tmpDis;
                        MBTarget = Singleton<War_Data>.Instance.Map_ButtonList[i];
                    }
                }
            }
        }
        Debug.Log(MBTarget.Id + "=====" + distanceToChess);
        // Release counts as a drop only within 0.85 world units of that tile's centre; farther
        // away, nothing is created.
        if (distanceToChess <= 0.85f)
        {
            // Checks run in order: Power, soldier cap, empty tile, then tutorial. Only the first
            // one that fails shows a tip.
            if (Singleton<War_Data>.Instance.Now_Player.Power < 1)
            {
                UIManager.instance.ShowTips("行動力不足");
            }
            else
            {
                //士兵数量判断
                if (Singleton<War_Data>.Instance.ChessList.FindAll(a => a.myLord == Singleton<War_Data>.Instance.Now_Player && a.isSoldier == true).Count >= Singleton<War_Data>.Instance.MaxSoldier)
                {
                    UIManager.instance.ShowTips("場上己方士兵不能超過"+ Singleton<War_Data>.Instance.MaxSoldier+"只");
                }
                else if (MBTarget.HaveChess())
                {
                    UIManager.instance.ShowTips("請選擇空白位置招募棋子");
                }
                else if (Global_Data.Instance.NowNewBie == "LieZhuan_War")
                {
                    // During the tutorial, only a type 5 step at its listed tile accepts the drop.
                    if (Global_Data.Instance.NewbieThisTimeList[Global_Data.Instance.NewbieThisTimeIndex].Type == 5)
                    {
                        // The drop must land on the tile whose Id, as text, equals the current
                        // step's Place. Other drops are ignored and show no tip.
                        if (MBTarget == Singleton<War_Data>.Instance.Map_ButtonList.Find(a => a.Id.ToString() == Global_Data.Instance.NewbieThisTimeList[Global_Data.Instance.NewbieThisTimeIndex].Place))
                        {
                            Debug.Log(Id + "===" + Camp);
                            Singleton<War_Data>.Instance.WP.CreateOnePKChessMove(this, MBTarget, Singleton<War_Data>.Instance.Now_Player);
                        }
                    }
                }
                else
                {
                    Debug.Log(Id + "===" + Camp);
                    Singleton<War_Data>.Instance.WP.CreateOnePKChessMove(this, MBTarget, Singleton<War_Data>.Instance.Now_Player);
                }
            }
        }
        beTouch = false;
        // Runs after every release, so the recruit piece always springs back to its start spot.
        transform.position = Singleton<War_Data>.Instance.SoldierChessPos;
    }

    void Start()
    {
        // Stores the spawn position in War_Data so OnPointerUp can return the piece there.
        Singleton<War_Data>.Instance.SoldierChessPos = transform.position;
    }

    void Update()
    {
        if (beTouch)
        {
            Vector2 localPos;//得到当前位置
            // Turns the mouse position into local coordinates of the UI canvas through its world
            // camera, so the piece follows the pointer.
            RectTransformUtility.
            ScreenPointToLocalPointInRectangle(UIManager.can.transform as RectTransform, Input.mousePosition, UIManager.can.worldCamera, out localPos);
            transform.localPosition = localPos;
        }
    }
}
