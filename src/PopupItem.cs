/*
 * Runs a gem inventory popup where the player drags gems between board, personal and boss slots,
 * merges matching gems to raise their rate, and starts a boss battle. RefreshUI binds each slot
 * view by index to the matching MNData slot list. Pointer down picks the slot under the pointer,
 * and dragging moves its item view under this popup. End drag, which pointer up also triggers,
 * then moves, merges or returns the gem, saves the data and checks the boss condition again. That
 * check's result is cached in _bossGrade and used by OnClickBossMode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class PopupItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler
{
    public GameObject _goMergeFx;
    public GameObject _goBossBtn;
    public Camera _cam;

    CellSlot _selectSlot = null;
    public List<CellSlot> _slotList = new List<CellSlot>();
    public List<CellSlot> _mySlotList = new List<CellSlot>();
    public List<CellSlot> _bossSlotList = new List<CellSlot>();
    public Text _txtTitle;
    public Text _txtBoss;
    public Text _txtMergeDesc;
    public Text _txtBossDesc;
    public Button _btnClose;

    int _bossGrade = -1;

    /// <summary>
    /// Texts are chosen once here: Korean only when the system language is Korean and the battle
    /// test flag is off, otherwise English.
    /// </summary>
    private void Awake()
    {
        if (Application.systemLanguage == SystemLanguage.Korean && !CvsBattle.instance._test)
        {
            _txtTitle.text = "보석함";
            _txtMergeDesc.text = "같은 보석을 드래그, 겹치면 <color=#FFD647>등급 업</color>";
            _txtBossDesc.text = "같은 등급의 보석을 올리면,  <color=#FFD647>보스전</color>";
        }
        else
        {
            _txtTitle.text = "Gem Box";
            _txtMergeDesc.text = "Gems of the same rank are  <color=#FFD647>stacked up</color>";
            _txtBossDesc.text = "Please put the same gem,  <color=#FFD647>Boss Battle</color>";
        }
    }

    /// <summary>
    /// Each time the popup opens, it hides any leftover merge effect, rebinds every slot to current
    /// data, clears the notification flag and recomputes the boss grade.
    /// </summary>
    private void OnEnable()
    {
        _goMergeFx.SetActive(false);
        RefreshUI();
        MNData.instance._isNoti = false;
        _bossGrade = BossModeCheck();
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the color is 1 to 4; new gems
    /// start at rate 1.
    /// </summary>
    public void AddItem()
    {
        Item item = new Item();
        item._color = UnityEngine.Random.Range(1, 5);
        item._rate = 1;
        MNData.instance.AddItem(item);
        RefreshUI();
    }

    /// <summary>
    /// Each UI list is indexed against its MNData list, so a UI list longer than its data list
    /// would index past the data. The _idx and _isMySlot values set here tell each slot which list
    /// entry it represents.
    /// </summary>
    public void RefreshUI()
    {
        for(int i = 0; i < _slotList.Count; i++)
        {
            _slotList[i]._idx = i;
            _slotList[i]._isMySlot = false;
            if (_slotList[i]._uiItem != null)
            {
                _slotList[i]._uiItem.Init(MNData.instance._myItemSlotList[i]);
            }
        }

        for(int i = 0; i < _mySlotList.Count; i++)
        {
            _mySlotList[i]._idx = i;
            _mySlotList[i]._isMySlot = true;
            if (_mySlotList[i]._uiItem != null)
            {
                _mySlotList[i]._uiItem.Init(MNData.instance._mySlotList[i]);
            }
        }

        for(int i = 0; i < _bossSlotList.Count; i++)
        {
            _bossSlotList[i]._idx = i;
            _bossSlotList[i]._isMySlot = false;
            if (_bossSlotList[i]._uiItem != null)
            {
                _bossSlotList[i]._uiItem.Init(MNData.instance._bossSlotList[i]);
            }
        }
    }

    /// <summary>
    /// Uses the grade cached by the last BossModeCheck. The boss gems are removed and saved before
    /// the stage is set to 50 + grade × 10, so grade 3 gives stage 80.
    /// </summary>
    public void OnClickBossMode()
    {
        for (int i = 0; i < _bossSlotList.Count; i++)
        {
            _bossSlotList[i]._uiItem.RemoveItem();
        }

        MNData.instance.SaveData();
        MNData.instance._bossMode = _bossGrade;
        MNBattle.instance._stageNo = 50 + MNData.instance._bossMode * 10;
        CvsBattle.instance.StartGame();

        CvsBattle.instance.ShowBgChange(() =>
            {
                CvsBattle.instance.RefreshStage();

                // The skill display comes 0.5s after the background change finishes and the stage
                // has been refreshed.
                DOTween.Sequence().InsertCallback(0.5f, () =>
                {
                    CvsBattle.instance.ShowSkill();
                });
            });

        // Closes the popup by invoking the close button's own handler.
        _btnClose.onClick.Invoke();
    }

    /// <summary>
    /// Checks board slots, then personal slots, then boss slots, and returns the first slot whose
    /// rect contains the camera-converted point; returns null if none does.
    /// </summary>
    public CellSlot SelectSlot(Vector3 pos)
    {
        for (int i = 0; i < _slotList.Count; i++)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(_slotList[i]._rt, _cam.ScreenToWorldPoint(pos)))
            {
                return _slotList[i];
            }
        }

        for(int i = 0; i < _mySlotList.Count; i++)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(_mySlotList[i]._rt, _cam.ScreenToWorldPoint(pos)))
            {
                return _mySlotList[i];
            }
        }

        for(int i = 0; i < _bossSlotList.Count; i++)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(_bossSlotList[i]._rt, _cam.ScreenToWorldPoint(pos)))
            {
                return _bossSlotList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Only a slot holding a gem can be dragged; its view is reparented under this popup and
    /// follows the pointer.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (_selectSlot != null && _selectSlot._uiItem._itemData.IsNull() == false)
        {
            _selectSlot._uiItem.transform.SetParent(transform);
            _selectSlot._uiItem.transform.position = _cam.ScreenToWorldPoint(eventData.position);
        }
    }

    /// <summary>
    /// Handles one of four outcomes: dropped on its own slot (returned), dropped on an empty slot
    /// (moved), dropped on a slot whose gem matches while the dragged gem is below max rate
    /// (merged), or anything else (returned).
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (_selectSlot == null || _selectSlot._uiItem._itemData.IsNull())
            return;

        bool isFx = false;
        CellSlot targetSlot = SelectSlot(eventData.position);
        if (targetSlot == _selectSlot)
        {
            _selectSlot._uiItem.transform.SetParent(_selectSlot.transform);
        }
        else if(targetSlot != null && targetSlot._uiItem._itemData.IsNull())
        {
            // Moving copies the data into the target and then clears the source, so the gem exists
            // in only one slot.
            targetSlot._uiItem._itemData.CopyData(_selectSlot._uiItem._itemData);
            targetSlot._uiItem.RefreshUI();
            _selectSlot._uiItem.RemoveItem();
            _selectSlot._uiItem.transform.SetParent(_selectSlot.transform);
        }
        else if(targetSlot != null && targetSlot._uiItem != null && Util.IsMaxGemRate(_selectSlot._uiItem._itemData) == false)
        {
            if(targetSlot._uiItem._itemData.ContainData(_selectSlot._uiItem._itemData))
            {
                // Turning the effect off and back on replays it even if it is still showing from
                // an earlier merge.
                _goMergeFx.SetActive(false);
                _goMergeFx.SetActive(true);
                _goMergeFx.transform.position = targetSlot.transform.position;

                // A merge raises the target's rate by one (two rate-4 gems give one rate-5 gem)
                // and empties the source slot.
                targetSlot._uiItem._itemData._rate++;
                targetSlot._uiItem.RefreshUI();
                _selectSlot._uiItem.RemoveItem();
                _selectSlot._uiItem.transform.SetParent(_selectSlot.transform);

                MGSound.instance.PlaySingleEff("gemMerge");
                isFx = true;
            }
            _selectSlot._uiItem.transform.SetParent(_selectSlot.transform);
        }
        else
        {
            _selectSlot._uiItem.transform.SetParent(_selectSlot.transform);
        }


        // The drop sound plays for every outcome except a merge, which has its own sound.
        if (isFx == false)
            MGSound.instance.PlaySingleEff("gemDrop");

        _selectSlot._uiItem.SetActiveInfo(false);
        // Every outcome has reparented the view to a slot, so a zero local position snaps it to
        // that slot's center.
        _selectSlot._uiItem.transform.localPosition = new Vector3(0f, 0f, 0f);

        // Clearing the selection makes any later OnEndDrag for this gesture return early, so
        // pointer up and end drag cannot both apply the drop.
        _selectSlot = null;
        MNData.instance.SaveData();
        _bossGrade = BossModeCheck();
    }

    /// <summary>
    /// The first boss slot's rate sets the reference, and a rate of 0 (empty) hides the button and
    /// returns -1. Each slot with the same rate is counted, comparing rate only and not color. With
    /// three slots at rate 5 and a threshold of 3, it shows the button and returns 5.
    /// </summary>
    public int BossModeCheck()
    {
        int boss = 0;
        int cntBoss = 0;
        for(int i = 0; i < _bossSlotList.Count; i++)
        {
            if(i == 0)
            {
                boss = _bossSlotList[i]._uiItem._itemData._rate;
                if(boss == 0)
                {
                    _goBossBtn.SetActive(false);
                    return -1;
                }
                cntBoss++;
            }
            else
            {
                if(boss == _bossSlotList[i]._uiItem._itemData._rate)
                {
                    cntBoss++;
                }
            }
        }

        if(cntBoss >= Util.MAX_BOSS_SLOT)
        {
            if (Application.systemLanguage == SystemLanguage.Korean && !CvsBattle.instance._test)
            {
                _txtBoss.text = $"{boss}등급 보스 전투";
            }
            else
            {
                _txtBoss.text = $"{boss}Grade Boss Battle";
            }
            _goBossBtn.SetActive(true);
            return boss;
        }

        _goBossBtn.SetActive(false);
        return -1;
    }

    /// <summary>
    /// Pressing a slot that holds a gem selects it and shows its info panel; the panel is hidden
    /// again in OnEndDrag.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        _selectSlot = SelectSlot(eventData.position);
        if (_selectSlot != null && _selectSlot._uiItem._itemData.IsNull() == false)
        {
            _selectSlot._uiItem.SetActiveInfo(true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OnEndDrag(eventData);
    }

    public void MergeCheck()
    {

    }
}
