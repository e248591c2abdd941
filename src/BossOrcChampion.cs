/*
 * Runs a boss with two modes. In the normal mode, every attack fires a multi-shot and a ground
 * wave. A fire-stone mode starts on a 12-second timer, widens the attack range and forces attack
 * speed 4, and then the next five Attack calls follow a fixed pattern. Update only chooses the
 * mode; Attack reads _isFireStone and _stoneAttackCnt to decide what each attack does and ends the
 * mode.
 */
using UnityEngine;
using DesignPattern;
using Spine.Unity;
using DG.Tweening;

// 오크 챔피언 보스
/// <summary>
/// Orc champion that can rain fire stones across the whole arena or send a ground wave.
/// </summary>
public class BossOrcChampion : UnitBoss {

    int _fireStoneCnt;
    int _fireStoneCntMax;
    float _stoneRange;
    float _stoneCool;
    float _stoneCoolMax;

    bool _isFireStone;

    int _stoneAttackCnt;
    [SerializeField] MultiShot1 _multiShot;
    [SerializeField] Transform _tsFxPos;
    public override void Awake()
    {
        base.Awake();

        _stoneRange = 2f;
        _fireStoneCntMax = 12;
        _stoneCoolMax = 12;
        _stoneCool = 0;
    }

    /// <summary>
    /// 투사체 기본공격 이외에 2가지의 패턴을 가짐
    /// 1. 공중에서 여러개의 투사체가 떨어지는 패턴
    /// 2. 지면에서 땅이 솟아나와 투사체가 쏘아지는 패턴
    /// 해당 패턴에 맞는 방식으로 Attack()를 시전
    /// </summary>
    protected override void Update()
    {
        if (IsDeath() == true )
            return;

        // The timer is not reset until the mode ends, so this call runs every frame of the mode;
        // ShotFireStone returns at once after the first call.
        if (_stoneCool >= _stoneCoolMax)
            ShotFireStone();

        if(_isFireStone == true)
        {
            // The speed is reapplied every frame of the mode, and the stone timer stays frozen.
            _attackSpeed = 4;
            TargetLookDirection();
        }
        else
        {
            _stoneCool += Time.deltaTime;
        }
        base.Update();
    }

    void WaveAttack()
    {
        GameObject ob1 = MNObjectPool.instance.PopFromPool("FX_WaveAttack");
        ob1.transform.localScale = new Vector3(1f, 1f, 1f);
        WaveAttack waveAttack = ob1.GetComponent<WaveAttack>();
        // The wave is sent toward a point 20 units ahead in the facing direction.
        waveAttack.StartAttack(this, _tsAttackPos.position, GetPosition().x + GetDirection() * 20, 3 );
    }

    void MultiShot()
    {        
        _multiShot.Attack(Util.GROUND_POS_Y - 0.2f);
    }

    public override void Attack()
    {
        if (IsDeath() == true)
            return;

        Util.StartFX(_tsFxPos.position, "FX_TaurenGround");
        StartCoroutine(Util.NewEarthQuake(0.1f));     
        if (_isFireStone == true)
        {
            // Counting from 0, attacks 0, 1, 2 and 4 each drop twelve fire stones, and attack 3
            // sends a ground wave.
            if (_stoneAttackCnt == 3)
            {
                WaveAttack();
                MGSound.instance.PlaySingleEff("ground_attack");
            }
            else
            {
                MGSound.instance.PlaySingleEff("ground_attack2", 0.6f);
                for (int i = 0; i < _fireStoneCntMax; i++)
                {
                    FireStone();
                }
            }

            // Resetting the stone index makes the next shower start again at the left arena edge.
            _fireStoneCnt = 0;

            _stoneAttackCnt++;
            // After five attacks the collider width is set to 9 and its list cleared, and the
            // speed and timer are restored.
            if(_stoneAttackCnt >= 5 )
            {
                _attackRangeColl.SetColliderSizeX(9);
                _attackRangeColl.ClearList();
                _isFireStone = false;
                _stoneAttackCnt = 0;
                _attackSpeed = _tempAttackSpeed;
                _stoneCool = 0;
            }
        }
        else
        {
            MGSound.instance.PlaySingleEff("ground_attack2", 0.6f);
            MultiShot();
            WaveAttack();
        }
    }

    // 땅으로 부터 솟아나는 투사체 스킬의 시전
    void ShotFireStone()
    {   
        if(_isFireStone == true)
            return;

        // The attack range collider is widened to 30 on x for as long as the mode lasts; Attack
        // sets it back to 9.
        _attackRangeColl.SetColliderSizeX(30);
        _isFireStone = true;
        MGSound.instance.PlaySingleEff("OrcSkill");
    }

    // 투사체 스킬의 세부설정 생성 로직
    void FireStone()
    {
        // The spacing is redrawn for every stone, so stone n lands at the left edge plus n times
        // its own spacing. For stone 3 with spacing 4 that is left + 12, and stone 11 can reach
        // left + 55.
        _stoneRange = UnityEngine.Random.Range(2f, 5f);
        float dropHeight = UnityEngine.Random.Range(0.8f, 3.1f);
        GameObject ob1 = MNObjectPool.instance.PopFromPool("FireStoneShower");
        ob1.transform.localScale = new Vector3(1f, 1f, 1f);
        FireStoneShower fireStoneShower = ob1.GetComponent<FireStoneShower>();

        float mpos = MNBattle.instance._endPosLeft + _stoneRange * _fireStoneCnt;
        fireStoneShower.StartAttack(this, new Vector2(mpos, 9), new Vector2(mpos, Util.GROUND_POS_Y), dropHeight);

        _fireStoneCnt++;
    }
}
