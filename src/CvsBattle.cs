/*
 * Runs the battle screen's canvas. It sets localized labels and passes joystick and button input
 * to the player's UnitEntity every frame. It also shows stage, level, experience, skill-choice,
 * bonus and boss banners with DOTween fades. Awake publishes a static instance, and most displayed
 * values are read from MNBattle.instance and MNData.instance. The usual order is OnEnable (lobby
 * labels, boss mode reset to -1), then StartGame (hide lobby widgets, zoom the camera, offer
 * skills), then RefreshStage, RefreshExp, ShowSkill and the transition effects. Fades marked
 * SetUpdate(true) run on unscaled time, independent of Time.timeScale.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CvsBattle : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the component from each new scene load overwrites it.
    /// </summary>
    public static CvsBattle instance;
    [SerializeField] private UnitEntity _unitEntity = default;
    [SerializeField] private Image _imgDashCoolTime = default;
    [SerializeField] public Camera _uiCamera = default;
    [SerializeField] private Joystick _joystick = default;
    [SerializeField] private Slider _sldExp = default;
    public SpriteRenderer _sprBgShadow = default;
    [SerializeField] public GameObject _goBossIcon = default;
    public CanvasGroup _cgBossName = default;
    [SerializeField] private Text _txtLv = default;
    [SerializeField] private Text _txtStage = default;
    [SerializeField] private Text _txtBossName = default;
    [SerializeField] private Text _txtNextStage = default;
    [SerializeField] private Text _txtBtnCancel = default;
    [SerializeField] private Text _txtBtnAds = default;
    [SerializeField] private Text _txtBaseStage = default;
    [SerializeField] private Text _txtBattleBtn = default;
    [SerializeField] private Text _txtGemBox = default;
    [SerializeField] private Text _txtShop = default;
    [SerializeField] private Text _txtAttackDesc = default;
    [SerializeField] private GameObject _goLevelUp = default;
    [SerializeField] public GameObject _goGoblin = default;
    public CanvasGroup _cgGoblin = default;
    [SerializeField] public GameObject _goUiRoot = default;
    public CanvasGroup _cgSkill = default;
    public CanvasGroup _cgUiRoot = default;
    public CanvasGroup _cgNextStage = default;
    public CanvasGroup _cgContinue = default;
    [SerializeField] private List<GameObject> _skillBtn = new List<GameObject>();
    [SerializeField] private List<GameObject> _bonusBtn = new List<GameObject>();
    /// <summary>
    /// Backgrounds chosen by ShowBgChange; the fixed stages use indices 0 to 3, so at least four
    /// entries are needed.
    /// </summary>
    public GameObject[] _goBg;
    /// <summary>
    /// Index of the background picked at random for stage 50 and above; the fixed-stage branches
    /// leave it unchanged.
    /// </summary>
    public int _bgIdx;
    /// <summary>
    /// When true, every localized label takes the English text whatever the system language.
    /// </summary>
    public bool _test;

    /// <summary>
    /// Callback stored by ShowGoblin; OnClickGoblin runs it at most once and then clears it.
    /// </summary>
    private Action _goblinAction = null;

    public GameObject _adsPopup = default;
    public GameObject _continuePopup = default;

    /// <summary>
    /// Fades in over 0.5 s with SetUpdate(true), so the popup animates even when Time.timeScale is
    /// 0.
    /// </summary>
    public void ShowContinuePopup()
    {
        _continuePopup.SetActive(true);

        _cgContinue.alpha = 0f;
        _cgContinue.DOFade(1f, 0.5f).SetUpdate(true);
    }
    /// <summary>
    /// Releases assets that are no longer referenced and forces a garbage collection; GoLobby calls
    /// it just before loading a scene.
    /// </summary>
    private void UnloadState()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    public void GoLobby()
    {
        // Calls SetInvi with 0.3, restores normal time scale and hides the UI. Then it fades the
        // shadow sprite to opaque over 0.3 s of unscaled time, so the screen is covered before the
        // load.
        MNBattle.instance._myUnit.SetInvi(0.3f);
        Time.timeScale = 1f;
        _goUiRoot.SetActive(false);

        _sprBgShadow.DOFade(1f, 0.3f).SetUpdate(true).OnComplete(() =>
        {
            // Killing every tween before the load keeps pending callbacks from running against
            // objects the scene change destroys.
            DOTween.KillAll();
            UnloadState();
            SceneManager.LoadScene(Util.SCENE_BATTLE);
        });
    }

    public void OnClickStartAds()
    {
        // The popup closes only from the callback given to ShowRewardAd, so it stays open until
        // that callback runs.
        AdNetworkManager.instance.ShowRewardAd(() =>
        {
            _adsPopup.SetActive(false);
        });
    }
    
    /// <summary>
    /// Declines the skill offer: hides every skill button, closes the ads popup and has MNBattle
    /// spawn the next enemy.
    /// </summary>
    public void OnClickCancel()
    {
        for (int i = 0; i < _skillBtn.Count; i++)
        {
            _skillBtn[i].SetActive(false);
        }

        _adsPopup.SetActive(false);
        MNBattle.instance.CreateEnemy();
    }

    [SerializeField] public GameObject _btnStart = default;
    [SerializeField] public GameObject _btnItem = default;
    [SerializeField] public GameObject _goItemNoti = default;
    [SerializeField] public GameObject _goShopBtn = default;
    [SerializeField] public GameObject _goBestBg = default;
    [SerializeField] public GameObject _goJoyStics = default;

    /// <summary>
    /// Skill offers left in boss mode. ShowSkill decrements it per offer and calls CreateEnemy2
    /// instead once it reaches 0. Each new component starts it at 7.
    /// </summary>
    private int _bossModeSkillCnt = 7;


    private void Awake()
    {
        // Caps the frame rate at 60 and publishes the singleton. It fills the static button labels
        // in Korean when the system language is Korean and _test is off, otherwise in English.
        Application.targetFrameRate = 60;
        instance = this;
        if (Application.systemLanguage == SystemLanguage.Korean && !_test)
        {
            _txtBattleBtn.text = "전투하기";
            _txtGemBox.text = "보석함";
            _txtShop.text = "상점";
            _txtBtnCancel.text = "취소";
            _txtBtnAds.text = "스킬 잠금 해제";
            _txtAttackDesc.text = "가만히 서있으면 공격 합니다.";
        }
        else
        {
            _txtBattleBtn.text = "Battle";
            _txtGemBox.text = "Gem Box";
            _txtShop.text = "Shop";
            _txtBtnCancel.text = "Cancel";
            _txtBtnAds.text = "Skill Unlock";
            _txtAttackDesc.text = "If you stand still, attack.";
        }
    }
    private void OnEnable()
    {
        // Sets MNData's notification flag if any item slot is flagged; this loop can set the flag
        // but never clears it.
        for (int i = 0; i < MNData.instance._myItemSlotList.Count; i++)
        {
            if (MNData.instance._myItemSlotList[i]._noti)
            {
                MNData.instance._isNoti = true;
                break;
            }
        }
        // Puts boss mode back to -1, the value the rest of this class treats as outside boss mode,
        // each time the canvas is enabled.
        MNData.instance._bossMode = -1; 
        if (MNData.instance != null)
        {
            _goItemNoti.SetActive(MNData.instance._isNoti);
        }
        if (Application.systemLanguage == SystemLanguage.Korean && !_test)
        {
            // Best stage label, with the number wrapped in an orange rich-text color tag.
            _txtBaseStage.text = "최고 스테이지 : <color=#FDA91A>" + MNData.instance._bestStage + "</color>";
        }
        else
        {
            _txtBaseStage.text = "Best Stage : <color=#FDA91A>" + MNData.instance._bestStage + "</color>";
        }
    }

    private void Start()
    {
    }

    public void StartGame() {
        // Hides the lobby widgets, shows the joystick and fades the battle UI in over 1 s.
        _txtBaseStage.gameObject.SetActive(false);
        _goJoyStics.SetActive(true);
        _goBestBg.SetActive(false);
        _btnStart.SetActive(false);
        _goShopBtn.SetActive(false);
        _btnItem.SetActive(false);

        _cgUiRoot.alpha = 0f;
        _cgUiRoot.DOFade(1f, 1f);

        // Tweens the main camera's orthographic size to MAX_CAM_SIZE over 1 s; the ads popup and
        // skill choice appear only after the zoom ends.
        DOTween.To(() => Camera.main.orthographicSize, x => Camera.main.orthographicSize = x, Util.MAX_CAM_SIZE, 1f).OnComplete(()=> {

            // The ads popup opens only when _adsPass is 0 and boss mode is off. ShowSkill also
            // runs outside boss mode, so both can be open at once.
            if (MNData.instance._adsPass == 0 && MNData.instance._bossMode == -1) {
                _adsPopup.SetActive(true); 
            }

            if(MNData.instance._bossMode == -1) {
                ShowSkill();
            }
        });
    }

    private void Update()
    {
        UpdateDashCoolTimeUI();
        UpdateMoveBtnPush();
    }
    private void UpdateDashCoolTimeUI()
    {
        if (_unitEntity != null)
        {
            // Fill shows the part of the dash cooldown already elapsed. With cool time 2 and max
            // 5, progress is 0.4 and fill 0.6.
            float progress = _unitEntity.GetDashCoolTime() / _unitEntity.GetDashMaxCoolTime();
            _imgDashCoolTime.fillAmount = 1f - progress;
        }
    }
    /// <summary>
    /// Polls the joystick each frame: a positive horizontal value moves right and a negative one
    /// moves left. Exactly 0 sends the unit to idle, so releasing the stick stops it.
    /// </summary>
    private void UpdateMoveBtnPush()
    {
        if (_joystick.Horizontal > 0f)
        {
            OnPointerDownRight();
        }
        else if (_joystick.Horizontal < 0f)
        {
            OnPointerDownLeft();
        }
        else
        {
            _unitEntity.OnIdle();
        }
    }

    /// <summary>
    /// Buys the AD_REMOVE product and closes the ads popup from the purchase callback; the next two
    /// handlers do the same for GEM_BOX1 and GEM_BOX2.
    /// </summary>
    public void OnClickTest1()
    {
        MGPurchaser.instance.BuyProduct(Util.AD_REMOVE, ()=> { _adsPopup.SetActive(false); });
    }

    public void OnClickTest2()
    {
        MGPurchaser.instance.BuyProduct(Util.GEM_BOX1, () => { _adsPopup.SetActive(false); });
    }

    public void OnClickTest3()
    {
        MGPurchaser.instance.BuyProduct(Util.GEM_BOX2, () => { _adsPopup.SetActive(false); });
    }

    public void OnClickShowAdsSkill()
    {
        AdNetworkManager.instance.ShowRewardAd(() =>
        {
            _adsPopup.SetActive(false);
        });
    }

    /// <summary>
    /// Does nothing when no action is pending. Otherwise it hides every bonus button and the
    /// goblin, runs the action and clears it, so a second click has no effect.
    /// </summary>
    public void OnClickGoblin()
    {
        if (_goblinAction != null)
        {
            for (int i = 0; i < _bonusBtn.Count; i++)
            {
                _bonusBtn[i].SetActive(false);
            }
            _goGoblin.SetActive(false);
            _goblinAction();
            _goblinAction = null;
        }
    }
    public void RefreshStage()
    {
        // On every tenth stage (10, 20, ...) FullHp is called with 0.4 before the labels refresh.
        if (MNBattle.instance._stageNo % 10 == 0) {
            MNBattle.instance.FullHp(0.4f);
        }

        // The stand-still attack hint shows only on stages 1 and 2, and only while the best stage
        // is also below 3.
        if (MNBattle.instance._stageNo < 3 && MNData.instance._bestStage < 3)
        {
            _txtAttackDesc.gameObject.SetActive(true);
        }
        else
        {
            _txtAttackDesc.gameObject.SetActive(false);
        }

        // Boss mode shows a fixed "LV 7", a full bar and the grade in red. It returns early, so
        // SetStageData is skipped.
        if (MNData.instance._bossMode != -1)
        {
            _txtLv.text = "LV 7";
            _sldExp.value = 1f;
            if (Application.systemLanguage == SystemLanguage.Korean && !_test)
            {
                _txtStage.text = "<color=red>" + MNData.instance._bossMode + "</color> 등급";
            }
            else
            {
                _txtStage.text = "<color=red>" + MNData.instance._bossMode + "</color> Grade";
            }
            return;
        }
        else
        {
            // The "/50" suffix drops once either the current or the best stage passes 50. For
            // example, stage 51 with best 40 shows "51" alone.
            string maxStage = "/50";
            if (MNBattle.instance._stageNo > 50 || MNData.instance._bestStage > 50)
            {
                maxStage = "";
            }
            // Reaching stage 51 while best is below 50 shows the infinite-stage banner. It fades
            // in over 0.5 s, and a separate callback fades it out at 2.5 s.
            if (MNBattle.instance._stageNo == 51 && MNData.instance._bestStage < 50)
            {
                _txtStage.text = "<color=#FDA91A>" + MNBattle.instance._stageNo + "</color>" + maxStage;
                if (Application.systemLanguage == SystemLanguage.Korean && !_test)
                {
                    _txtNextStage.text = "모든 스테이지 클리어 했습니다. 앞으로 무한 스테이지 입니다.";
                }
                else
                {
                    _txtNextStage.text = "All stages were cleared. It is now infinite stage.";
                }
                _cgNextStage.alpha = 0f;
                DOTween.Sequence().InsertCallback(2.5f, () =>
                {
                    _cgNextStage.DOFade(0f, 0.3f);
                });
                _cgNextStage.DOFade(1f, 0.5f);
            }
            else if (MNBattle.instance._stageNo % 10 == 0)
            {
                // Every tenth stage shows its number in red with no banner; for example, stage 20
                // shows "20/50".
                _txtStage.text = "<color=red>" + MNBattle.instance._stageNo + "</color>" + maxStage;
            }
            else
            {
                // Other stages show the number in orange, with a banner that fades in over 0.5 s
                // and then out over 0.3 s.
                _txtStage.text = "<color=#FDA91A>" + MNBattle.instance._stageNo + "</color>" + maxStage;
                if (Application.systemLanguage == SystemLanguage.Korean && !_test)
                {
                    _txtNextStage.text = MNBattle.instance._stageNo + " 스테이지";
                }
                else
                {
                    _txtNextStage.text = MNBattle.instance._stageNo + " Stage";
                }
                _cgNextStage.alpha = 0f;
                _cgNextStage.DOFade(1f, 0.5f).OnComplete(() =>
                {
                    _cgNextStage.DOFade(0f, 0.3f);
                });
            }

        }

        // Reached only on the non-boss paths.
        MNData.instance.SetStageData();
    }

    public void ShowGoblin(Action action = null)
    {
        // Shows two different random bonus buttons, fades the goblin panel in and keeps action for
        // OnClickGoblin. A later call replaces a pending action without running it.
        MGSound.instance.PlaySingleEff("Goblin");

        _cgGoblin.alpha = 0f;

        int iRandNum = _bonusBtn.Count;
        List<int> lisActiveIdx = new List<int>();
        // Draws until two different indices are collected; _bonusBtn needs at least two entries or
        // this loop does not end.
        while (true)
        {
            int rnd = UnityEngine.Random.Range(0, iRandNum);
            if (!lisActiveIdx.Contains(rnd))
            {
                lisActiveIdx.Add(rnd);

                if (lisActiveIdx.Count == 2)
                {
                    break;
                }
            }
        }

        for (int i = 0; i < lisActiveIdx.Count; i++)
        {
            _bonusBtn[lisActiveIdx[i]].SetActive(true);
        }
        _goGoblin.SetActive(true);
        _cgGoblin.DOFade(1f, 0.5f);

        _goblinAction = action;
    }
    public void LevelUp()
    {
        _goLevelUp.SetActive(true);
        // Hides the banner after 2 s of scaled time, so the wait does not advance while
        // Time.timeScale is 0.
        DOTween.Sequence().InsertCallback(2f, () =>
        {
            _goLevelUp.SetActive(false);
        });
    }

    public void RefreshExp()
    {
        // At or above MAX_LV the label reads "Max LV" and the bar stays full.
        if (MNBattle.instance.lv >= MNBattle.MAX_LV)
        {
            _txtLv.text = "Max LV " + MNBattle.instance.lv.ToString();
            _sldExp.value = 1f;
        }
        else
        {
            // Zero experience sets the bar to 0 at once. Otherwise the bar tweens over 0.5 s to
            // myExp / GetNeedExp; for example, 30 of 120 gives 0.25.
            if (MNBattle.instance.myExp == 0)
            {
                _sldExp.value = 0f;
            }
            else
            {
                float expTemp = (float)MNBattle.instance.myExp / (float)MNBattle.instance.GetNeedExp();
                //인게임에서 다음레벨까지의 exp를 백분율로 표시.
                _sldExp.DOValue(expTemp, 0.5f);
            }
            _txtLv.text = "LV " + MNBattle.instance.lv.ToString();

        }
    }


    public void ShowBgChange(Action endCallBack)
    {
        // Runs two timers on unscaled time. At 1 s the shadow is fully opaque and the scene behind
        // it is swapped; at 2 s the UI returns, the shadow fades out and endCallBack runs. The
        // second timer does not wait for the first, so the swap depends on 1 s being shorter than
        // 2 s.
        MGSound.instance.PlaySingleEff("NextStage");
        _txtBossName.gameObject.SetActive(false);
        _sprBgShadow.DOFade(1f, 1f).SetUpdate(true).OnComplete(()=>
        {
            _goBossIcon.SetActive(false);
            // While the screen is covered, the player is moved to (0, 5) and every background is
            // turned off before one is chosen.
            MNBattle.instance._myUnit.transform.position = new Vector2(0f, 5f);


            _goUiRoot.SetActive(false);
            for (int i = 0; i < _goBg.Length; i++)
            {
                _goBg[i].SetActive(false);
            }
            // From stage 50 on, a random background is used and its index is kept in _bgIdx.
            // Stages 11, 21, 31 and 41 use indices 1, 2, 0 and 3, and any other stage leaves all
            // backgrounds off.
            if (MNBattle.instance._stageNo >= 50)
            {
                _bgIdx = UnityEngine.Random.Range(0, _goBg.Length);
                _goBg[_bgIdx].SetActive(true);
            }
            else if(MNBattle.instance._stageNo == 11)
            {
                _goBg[1].SetActive(true);
            }
            else if (MNBattle.instance._stageNo == 21)
            {
                _goBg[2].SetActive(true);
            }
            else if (MNBattle.instance._stageNo == 31)
            {
                _goBg[0].SetActive(true);
            }
            else if (MNBattle.instance._stageNo == 41)
            {
                _goBg[3].SetActive(true);
            }
        });

        DOTween.Sequence().InsertCallback(2f, () =>
        {
            _goUiRoot.SetActive(true);
            _sprBgShadow.DOFade(0f, 0.5f).SetUpdate(true);
            endCallBack();
        }).SetUpdate(true);
    }

    public void ShowBossUiFx(Action endCallBack, string name)
    {
        // Names the boss, shows its icon and hides the UI while the shadow dims to 0.7. Once
        // dimmed, the name fades in. At 3 s of unscaled time the UI returns, the name and shadow
        // fade out and endCallBack runs. The name fades themselves use scaled time.
        MGSound.instance.PlaySingleEff("BossAwake");
        SetBossName(name);
        _goBossIcon.SetActive(true);
        _goUiRoot.SetActive(false);
        _sprBgShadow.DOFade(0.7f, 0.5f).SetUpdate(true).OnComplete(()=> {
            _txtBossName.gameObject.SetActive(true);
            _cgBossName.alpha = 0f;
            _cgBossName.DOFade(1f, 0.5f);
        });

        DOTween.Sequence().InsertCallback(3f, () =>
        {
            _goUiRoot.SetActive(true);
            _cgBossName.DOFade(0f, 0.5f);
            _sprBgShadow.DOFade(0f, 0.5f).SetUpdate(true);
            endCallBack();
        }).SetUpdate(true);
    }

    public UnitEntity GetMyEntity()
    {
        return _unitEntity;
    }

    public void ShowSkill()
    {
      
        // In boss mode, once the offer count reaches 0, no skills are shown and CreateEnemy2 is
        // called instead; outside boss mode offers are unlimited.
        if (_bossModeSkillCnt <= 0  && MNData.instance._bossMode != -1)
        {
            MNBattle.instance.CreateEnemy2();
        }
        else
        {
            if (MNData.instance._bossMode != -1)
            {
                _bossModeSkillCnt--;
            }

            int iRandNum = _skillBtn.Count;
            List<int> lisActiveIdx = new List<int>();
            // Picks three different random indices. _skillBtn, which RemoveBtnSkill shrinks, must
            // keep at least three entries or this loop does not end.
            while (true)
            {
                int rnd = UnityEngine.Random.Range(0, iRandNum);
                if (!lisActiveIdx.Contains(rnd))
                {
                    lisActiveIdx.Add(rnd);
                   
                    if(lisActiveIdx.Count == 3)
                    {
                        break;
                    }
                }
            }
            _cgSkill.alpha = 0f;
            _cgSkill.DOFade(1f, 0.5f);
            
            for (int i = 0; i < lisActiveIdx.Count; i++)
            {
                _skillBtn[lisActiveIdx[i]].SetActive(true);
            }
          // Each offer also shows the level-up banner and plays its sound.
          LevelUp();
          MGSound.instance.PlaySingleEff("LevelUp");   
    }
    }

    /// <summary>
    /// Hides all offered skill buttons and removes the chosen one from the list, so it is not
    /// offered again in this scene.
    /// </summary>
    public void RemoveBtnSkill(GameObject goSkillBtn)
    {
        for (int i = 0; i < _skillBtn.Count; i++)
        {
            _skillBtn[i].SetActive(false);
        }
        _skillBtn.Remove(goSkillBtn);
    }

    public void OnPointerDownLeft()
    {
        _unitEntity.OnClickLeft();
    }
    public void OnPointerDownRight()
    {
        _unitEntity.OnClickRight();
    }
    /// <summary>
    /// The jump button triggers the dash as well.
    /// </summary>
    public void OnClickJump()
    {
        _unitEntity.OnClickDash();
    }
    private void OnClickDash()
    {
        _unitEntity.OnClickDash();
    }
    public void OnClickRePlay()
    {
        // Reloads the active scene from scratch.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private void SetBossName(string name)
    {
        // Maps five boss ids to display names in Korean or English. An unmatched name leaves the
        // previous text, and a null name throws because Equals is called on it.
        if (name.Equals("Boss_DeathHunter"))
        {
            if (Application.systemLanguage == SystemLanguage.Korean && !_test)
            {
                _txtBossName.text = "데스 헌터";
            }
            else
            {
                _txtBossName.text = "DeathHunter";
            }
        }
        if (name.Equals("Boss_Griffin"))
        {
            if (Application.systemLanguage == SystemLanguage.Korean && !_test)
            {
                _txtBossName.text = "그리핀 헌터";
            }
            else
            {
                _txtBossName.text = "GriffinHunter";
            }
        }
        if (name.Equals("Boss_Tauren"))
        {
            if (Application.systemLanguage == SystemLanguage.Korean && !_test)
            {
                _txtBossName.text = "타우렌";
            }
            else
            {
                _txtBossName.text = "Tauren";
            }
        }
        if (name.Equals("Boss_Dragon"))
        {
            if (Application.systemLanguage == SystemLanguage.Korean && !_test)
            {
                _txtBossName.text = "죽음의 드래곤";
            }
            else
            {
                _txtBossName.text = "DeathDragon";
            }
        }
        if (name.Equals("Boss_OrcChampion"))
        {
            if (Application.systemLanguage == SystemLanguage.Korean && !_test)
            {
                _txtBossName.text = "오크 워리어";
            }
            else
            {
                _txtBossName.text = "OrcWarrior";
            }
        }
    }
}
