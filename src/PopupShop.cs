/*
 * Runs the shop popup, which sells ad removal and two gem packs through MGPurchaser; each buy
 * button plays a click and passes a callback that grants the reward. Texts are localized each time
 * the shop opens, and the ad-removal cell stays hidden once _adsPass is 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupShop : MonoBehaviour
{
    public GameObject _itemPopup;
    public GameObject _goAdsCell;
    public Text _txtItem1;
    public Text _txtItem2;
    public Text _txtItem3;


    public Text _txtItemDesc1;
    public Text _txtItemDesc2;
    public Text _txtItemDesc3;
    public Text _txtTitle;


    private void OnEnable()
    {
        if(MNData.instance._adsPass == 1)
        {
            _goAdsCell.SetActive(false);
        }

        // Korean text is used only when the system language is Korean and the battle test flag is
        // off.
        if (Application.systemLanguage == SystemLanguage.Korean && !CvsBattle.instance._test)
        {
            _txtTitle.text = "상점";
            _txtItem1.text = "USD 1.49  구매";
            _txtItem2.text = "USD 3.99  구매";
            _txtItem3.text = "USD 9.99  구매";

            _txtItemDesc1.text = "광고 제거";
            _txtItemDesc2.text = "<color=#FF9D00>7등급</color> 보석 4개 지급";
            _txtItemDesc3.text = "<color=#FF371D>11등급</color> 보석 4개 지급";
        }
        else
        {
            _txtTitle.text = "SHOP";
            _txtItem1.text = "USD 1.49  BUY";
            _txtItem2.text = "USD 3.99  BUY";
            _txtItem3.text = "USD 9.99  BUY";


            _txtItemDesc1.text = "Ads Remove";
            _txtItemDesc2.text = "Grade <color=#FF9D00>7 Gem</color> 4 pays";
            _txtItemDesc3.text = "Grade <color=#FF371D>11 Gem</color> 4 pays";

        }
    }

    public void OnClose()
    {
        MGSound.instance.PlaySingleEff("click");
        this.gameObject.SetActive(false);
    }

    public void OnClickBuy1()
    {
        MGSound.instance.PlaySingleEff("click");
        // On purchase, the pass flag is written both to PlayerPrefEx and to memory, so it holds
        // both now and on later launches, and then the ad cell is hidden.
        MGPurchaser.instance.BuyProduct(Util.AD_REMOVE, () =>
        {
            PlayerPrefEx.setInt("_adsPass", 1);
            MNData.instance._adsPass = 1;
            if(MNData.instance._adsPass == 1)
            {
                _goAdsCell.SetActive(false);
            }
        }); 
    }

    public void OnClickBuy2()
    {
        MGSound.instance.PlaySingleEff("click");
        MGPurchaser.instance.BuyProduct(Util.GEM_BOX1, () =>
        {
            // Grants four gems of random color 1 to 4 at rate 7.
            for (int i = 0; i < 4; i++)
            {
                Item item = new Item();
                item._color = UnityEngine.Random.Range(1, 5);
                item._rate = 7;
                MNData.instance.AddItem(item);
            }

            // Hides the shop and shows the item popup before saving the newly added gems.
            this.gameObject.SetActive(false);
            _itemPopup.SetActive(true);


            MNData.instance.SaveData();
        });
    }

    public void OnClickBuy3()
    {
        MGSound.instance.PlaySingleEff("click");
        MGPurchaser.instance.BuyProduct(Util.GEM_BOX2, () =>
        {
            // Same as the first pack, but the four gems come at rate 11.
            for (int i = 0; i < 4; i++)
            {
                Item item = new Item();
                item._color = UnityEngine.Random.Range(1, 5);
                item._rate = 11;
                MNData.instance.AddItem(item);
            }

            this.gameObject.SetActive(false);
            _itemPopup.SetActive(true);


            MNData.instance.SaveData();
        });
    }
}
