/*
 * Shows one item slot: its text, rate, gem sprite and a notification badge, hiding the whole slot
 * when the item's rate is 0. Init binds an item and closes the info panel; RemoveItem clears the
 * data and refreshes, which hides the slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiItem : MonoBehaviour
{
    public Item _itemData;

    public Text _txtRate;
    public Text _txtItemInfo;

    public Image _imgGem;
    public GameObject _goInfo;
    public GameObject _goNoti;

    public void Init(Item item){
        _itemData = item;
        RefreshUI();
        _goInfo.SetActive(false);
    }

    public void RefreshUI(){
        if(!_itemData.IsNull()){
            gameObject.SetActive(true);
            _txtItemInfo.text =     MNData.instance.GetItemText(_itemData) 
                                + ": " + MNData.instance.GetItemValue(_itemData); 
            _txtRate.text = _itemData._rate.ToString();
            if(MNRes.instance != null){
                _imgGem.sprite = MNRes.instance.GetGem(_itemData);
                _imgGem.SetNativeSize();
            }

            // The badge shows the flag once and then clears it, so a later refresh or
            // SetActiveInfo hides it.
            _goNoti.SetActive(_itemData._noti);
            _itemData._noti = false;
        }
        else{
            gameObject.SetActive(false);
        }
    }

    public void SetActiveInfo(bool active){
        _goNoti.SetActive(_itemData._noti);
        _goInfo.SetActive(active);
    }

    public void RemoveItem(){
        _itemData.ResetData();
        RefreshUI();
    }
}
