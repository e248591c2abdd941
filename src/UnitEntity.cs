/*
 * Runs a Spine-animated combat unit whose behaviour is driven by animation state and animation
 * events. SetAnimation is the single entry for state changes: it plays the clip on the main
 * skeleton and on the optional shadow copy, sets the attacking flag and picks the playback speed.
 * Start subscribes the Spine event handlers, and an "Attack_Start" event then calls Attack. Attack
 * builds one HitInfo per target in the attack range and calls BeHit on it, which applies damage, a
 * flash, a stun and damage text, or starts Death; when an enemy's "Death" clip completes, the unit
 * is removed from the battle and destroyed. Awake records base stats that SetItemData later adds
 * item bonuses to.
 */
using System.Runtime;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using Spine.Unity.AttachmentTools;

/// <summary>
/// Carries the data for a single hit. Attack and AttackCopy fill only the source unit, damage, font
/// size and font colour, so the cc type keeps its default there.
/// </summary>
public class HitInfo
{
    public UnitEntity _unitEntity;
    public int _damage;
    public eHitType _hitType;
    public Color _fontColor;
    public int _fontSize;
    public string _desc;
    public eProjectileType _projectileType;
    public eCCType _ccType;
    /// <summary>
    /// For a Stun hit, this is the number of seconds before Stun returns the target to Idle.
    /// </summary>
    public float _ccValue1;
    public Vector3 _startPos;
    public Vector3 _endPos;
    public float _fxSize;
    public float _projectileScale;

    /// <summary>
    /// Copies all thirteen fields one by one, so the source unit reference ends up shared between
    /// both objects.
    /// </summary>
    public void CopyData(HitInfo hitInfo)
    {
        _unitEntity = hitInfo._unitEntity;
        _damage = hitInfo._damage;
        _hitType = hitInfo._hitType;
        _fontColor = hitInfo._fontColor;
        _fontSize = hitInfo._fontSize;
        _desc = hitInfo._desc;
        _projectileType = hitInfo._projectileType;
        _ccType = hitInfo._ccType;
        _ccValue1 = hitInfo._ccValue1;
        _startPos = hitInfo._startPos;
        _endPos = hitInfo._endPos;
        _projectileScale = hitInfo._projectileScale;
        _fxSize = hitInfo._fxSize;
    }
}

public class UnitEntity : MonoBehaviour
{
    protected Transform _transform;
    [SerializeField] public Transform _tsAttackPos;

    [SerializeField] protected float _moveSpeed;
    /// <summary>
    /// Playback timeScale used for every state that is neither AttackAdd nor an attack state.
    /// </summary>
    [SerializeField] protected float _idleSpeed;
    [SerializeField] protected float _dashAttackSpeed;
    [SerializeField] protected float _moveSpeedtemp;
    public float _tempAttackSpeed;
    /// <summary>
    /// Playback timeScale for attack states; SetItemData rebuilds it from the Awake snapshot plus
    /// item bonuses.
    /// </summary>
    public float _attackSpeed;
    [SerializeField] public int _hp;
    [SerializeField] public int _maxHp;
    [SerializeField] public int _damage;
    [SerializeField] protected eUnitType _unitType;

    [SerializeField] protected Rigidbody2D _rig;
    [SerializeField] private bool _isGround = false;
    [SerializeField] protected AttackRangeColl _attackRangeColl;

    [SerializeField] public SkeletonAnimation _spine;
    [SerializeField] public SkeletonAnimation _spineCopy;

    /// <summary>
    /// A dash is allowed only once this reaches _dashMaxCoolTime; Awake and Dash reset it to zero.
    /// </summary>
    [SerializeField] protected float _dashCoolTime;
    [SerializeField] protected float _dashMaxCoolTime;

    [SerializeField] private eTeamType _teamType;
    [SerializeField] private eState _myState;
    /// <summary>
    /// Set by SetAnimation whenever an attack state or AttackAdd starts, and cleared for any other
    /// state.
    /// </summary>
    protected bool _isAttackIng = false;
    /// <summary>
    /// True only while the dash tween runs, and BeHit ignores every hit during that time.
    /// </summary>
    private bool _isDash = false;

    [SerializeField] protected HpBar _hpBar;
    [SerializeField] private SkeletonAnimation[] _spineDashList;

    [SerializeField] protected GameObject _goShadow;

    public Vector3 _tempTargetPos = Vector3.zero;
    /// <summary>
    /// While true, SetAnimation does nothing, so both the state and the clip stay frozen.
    /// </summary>
    [SerializeField] protected bool _isFreeze = false;

    /// <summary>
    /// Created in SpineSetting, so SetSpineColorShader needs Start to have run with a _spine
    /// assigned.
    /// </summary>
    private MaterialPropertyBlock _block;
    private MeshRenderer _meshRenderer;

    /// <summary>
    /// None means GetBaseAttackState falls back to eState.Attack.
    /// </summary>
    [SerializeField] private eState _baseStateAttack;
    public int _addDamage = 0;
    public int _addHp = 0;

    public eAttackType _attackType;

    [SerializeField] public UnityEngine.Rendering.SortingGroup _sortingGroup;

    [SerializeField] private string _attackSoundName;

    /// <summary>
    /// Snapshot of the inspector stats taken in Awake, so SetItemData can recompute them without
    /// adding bonuses twice.
    /// </summary>
    private int _baseDamage;
    private int _baseHp;
    private float _baseAtkSpd;
    private float _baseMoveSpd;

    /// <summary>
    /// Initialises the HP bar and records the base stats before any item bonus is applied.
    /// </summary>
    public virtual void Awake()
    {
        if (_hpBar != null)
        {
            _hpBar.Init(this);
        }

        _transform = this.transform;

        if (_rig != null)
            _rig.freezeRotation = true;

        _dashCoolTime = 0;
        _myState = eState.Idle;
        _moveSpeedtemp = _moveSpeed;

        _baseDamage = _damage;
        _baseHp = _hp;
        _baseAtkSpd = _attackSpeed;
        _baseMoveSpd = _moveSpeed;
    }

    /// <summary>
    /// Base damage 10 with item damage 5 gives 15. HP is refilled to the new maximum. Base attack
    /// speed 1.0 with item level 3 gives 1.3.
    /// </summary>
    public void SetItemData()
    {
        _damage = _baseDamage + MNData.instance.GetItemDamage();
        _hp = _baseHp + MNData.instance.GetItemHp();
        _maxHp = _hp;

        RefreshHp();

        _attackSpeed = _baseAtkSpd + (MNData.instance.GetItemAtkSpeed() * 0.1f);
        _moveSpeed = _baseMoveSpd + (MNData.instance.GetItemMoveSpd() * 0.1f);
    }

    protected virtual void Start()
    {
        if (_attackRangeColl != null)
        {
            _attackRangeColl.Init(this);
        }

        SpineSetting();
        EnemySkinSetting();
    }

    /// <summary>
    /// Tints the copy translucent black and hooks the event handlers. Animation events reach this
    /// unit only after this has run.
    /// </summary>
    private void SpineSetting()
    {
        if (_spineCopy != null)
        {
            _spineCopy.skeleton.SetColor(new Color(0, 0, 0, 0.6f));
            _spineCopy.AnimationState.Event += EventCopy;
        }

        if (_spine != null)
        {
            _block = new MaterialPropertyBlock();
            _meshRenderer = _spine.GetComponent<MeshRenderer>();
            _spine.AnimationState.Event += Event;
            _spine.AnimationState.Complete += EndSpine;
        }
    }

    /// <summary>
    /// Enemy skins are picked by stage number: at stage 31 and above every enemy uses "03", except
    /// one named "DeathHunter", which uses "02". Stages 16 to 30 use "02", and stage 15 and below
    /// use "01". Bosses keep their own skin.
    /// </summary>
    private void EnemySkinSetting()
    {
        if (_teamType == eTeamType.Enemy)
        {
            if (_unitType != eUnitType.Boss)
            {
                if (MNBattle.instance._stageNo > 30)
                {
                    if (this.name.Equals("DeathHunter"))
                    {
                        _spine.skeleton.SetSkin("02");
                    }
                    else
                    {
                        _spine.skeleton.SetSkin("03");
                    }
                }
                else if (MNBattle.instance._stageNo > 15)
                {
                    _spine.skeleton.SetSkin("02");
                }
                else
                {
                    _spine.skeleton.SetSkin("01");
                }
            }
        }
    }

    /// <summary>
    /// Writes the fill colour and fill alpha into the shared property block. Because the block is
    /// reused, both values stay set on the renderer until they are overwritten.
    /// </summary>
    public void SetSpineColorShader(Color color)
    {
        _meshRenderer = _spine.GetComponent<MeshRenderer>();
        var fillAlpha = Shader.PropertyToID("_FillAlpha");
        var fillColor = Shader.PropertyToID("_FillColor");

        _block.SetColor(fillColor, color);
        _meshRenderer.SetPropertyBlock(_block);
        _block.SetFloat(fillAlpha, color.a);
        _meshRenderer.SetPropertyBlock(_block);
    }

    /// <summary>
    /// Works as a toggle. With no copy attached, it attaches the given skeleton 2 units behind the
    /// facing: facing 1 places it at x-2. With a copy already attached, it detaches and hides that
    /// copy and ignores the argument.
    /// </summary>
    public void SetCopySpine(SkeletonAnimation spine)
    {
        if (_spineCopy == null)
        {
            _spineCopy = spine;

            if (_spineCopy != null)
            {
                _spineCopy.transform.position = new Vector3(_transform.position.x + ((-GetDirection() * 2)), _transform.position.y, _transform.position.z);
                _spineCopy.gameObject.SetActive(true);
                // Re-applying the current facing mirrors the newly attached copy to match the
                // unit.
                SetDirection((int)_attackRangeColl._transformParent.localScale.x);
                _spineCopy.skeleton.SetColor(new Color(0, 0, 0, 0.75f));
                _spineCopy.AnimationState.Event += EventCopy;
                // Starts the copy on the unit's current state so both play the same clip.
                _spineCopy.AnimationState.SetAnimation(0, this.GetState().ToString(), true);
            }
        }
        else
        {
            _spineCopy.gameObject.SetActive(false);
            _spineCopy.AnimationState.Event -= EventCopy;
            _spineCopy = null;
        }
    }

    /// <summary>
    /// The boss check runs before removal, so the FullHp call on the battle manager happens while
    /// the boss is still in the enemy list.
    /// </summary>
    public virtual void EndSpine(TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name.Equals("Death") && _teamType == eTeamType.Enemy)
        {
            if (_unitType == eUnitType.Boss)
            {
                MNBattle.instance.FullHp();
            }

            MNBattle.instance.RemoveEnemy(this);
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// "AniEnd_Attack" ends the attack and returns the unit to Idle. "Attack_Start" deals damage
    /// only during the Attack or MoveEnd clips.
    /// </summary>
    private void Event(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name.Equals("AniEnd_Attack"))
        {
            AttackEnd();
            SetAnimation(eState.Idle, true);
            return;
        }

        if (e.Data.Name.Equals("Attack_Start"))
        {
            if (trackEntry.Animation.Name.Equals("Attack") || trackEntry.Animation.Name.Equals("MoveEnd"))
            {
                Attack();
            }
        }
    }

    /// <summary>
    /// The copy's end event also sends the main unit to Idle through SetAnimation, but it skips
    /// AttackEnd. Its hits come only from the "Attack" clip.
    /// </summary>
    private void EventCopy(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name.Equals("AniEnd_Attack"))
        {
            SetAnimation(eState.Idle, true);
            return;
        }

        if (e.Data.Name.Equals("Attack_Start"))
        {
            if (trackEntry.Animation.Name.Equals("Attack"))
            {
                AttackCopy();
            }
        }
    }

    protected void SetSpineColor(Color color)
    {
        if (_spine == null)
        {
            return;
        }
        _spine.skeleton.SetColor(color);
    }

    public void RefreshHp()
    {
        _hpBar.RefreshHp();
    }

    public eState GetBaseAttackState()
    {
        if (_baseStateAttack != eState.None)
            return _baseStateAttack;
        return eState.Attack;
    }

    public int GetDamage()
    {
        return _damage;
    }

    public bool IsGround()
    {
        return _isGround;
    }

    /// <summary>
    /// True means the cooldown has elapsed and a dash is available.
    /// </summary>
    public bool IsDashCoolTime()
    {
        return _dashCoolTime >= _dashMaxCoolTime;
    }

    public bool IsDash()
    {
        return _isDash;
    }

    public float GetDashCoolTime()
    {
        return _dashCoolTime;
    }

    public float GetDashMaxCoolTime()
    {
        return _dashMaxCoolTime;
    }

    public bool IsDeath()
    {
        return _hp <= 0;
    }

    public eState GetState()
    {
        return _myState;
    }

    /// <summary>
    /// Example: 30 HP out of a 120 maximum gives 0.25.
    /// </summary>
    public float GetHpPercent()
    {
        return (float)_hp / (float)_maxHp;
    }

    public int GetHp()
    {
        return _hp;
    }

    public int GetMaxHp()
    {
        return _maxHp;
    }

    public void SetPosition(Vector3 vec3)
    {
        this.transform.position = vec3;
    }

    public Vector3 GetPosition()
    {
        return this.transform.position;
    }

    /// <summary>
    /// Reads back the sign that SetDirection stored in the attack range parent's x scale.
    /// </summary>
    public int GetDirection()
    {
        return (int)_attackRangeColl._transformParent.localScale.x;
    }

    public eTeamType GetTeamType()
    {
        return _teamType;
    }

    /// <summary>
    /// The heal effect plays even when both amounts are left at their defaults. A flat amount and a
    /// percentage can both apply, and each is clamped to the maximum. Example: max 200, hp 150 and
    /// percent 0.1 gives 150 + 20 = 170.
    /// </summary>
    public void Heal(int hp = 0, float percent = -1, float fxScale = 1)
    {
        Util.StartFX(GetPosition(), "FX_Heal", fxScale);
        if (hp != 0)
        {
            _hp += hp;
            if (_hp > _maxHp)
                _hp = _maxHp;
            _hpBar.RefreshHp();
        }

        if (percent != -1)
        {
            _hp += (int)(_maxHp * percent);
            if (_hp > _maxHp)
                _hp = _maxHp;
            _hpBar.RefreshHp();
        }
    }

    protected virtual void AttackEnd() { }

    /// <summary>
    /// Returns true only for the hit that kills. A lethal hit still flashes, but it skips the stun
    /// and the damage text.
    /// </summary>
    public virtual bool BeHit(HitInfo hitInfo)
    {
        if (_isDash)
        {
            return false;
        }

        BeHitEffect(hitInfo);
        _hp -= hitInfo._damage;
        if (_hp <= 0)
        {
            _hpBar.gameObject.SetActive(false);
            Death();
            return true;
        }

        BeHitCC(hitInfo);
        BeHitDamageText(hitInfo);
        _hpBar.RefreshHp();

        return false;
    }

    /// <summary>
    /// Stun is the only cc type acted on here.
    /// </summary>
    protected void BeHitCC(HitInfo hitInfo)
    {
        if (hitInfo._ccType == eCCType.None)
        {
            return;
        }

        if (hitInfo._ccType == eCCType.Stun)
        {
            Stun(hitInfo._ccValue1);
        }
    }

    /// <summary>
    /// Takes a text object from the pool and places it over the HP bar. The position goes from
    /// world space to screen space through the main camera, then back to world space through the UI
    /// camera.
    /// </summary>
    protected void BeHitDamageText(HitInfo hitInfo)
    {
        GameObject goDamageText = MNObjectPool.instance.PopFromPool(nameof(DamageText));
        goDamageText.transform.SetParent(CvsBattle.instance._goUiRoot.transform);
        goDamageText.transform.localScale = new Vector3(1, 1, 1);
        goDamageText.transform.position = CvsBattle.instance._uiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(_hpBar.transform.position));
        goDamageText.GetComponent<DamageText>().ActDamage(hitInfo._damage, hitInfo._fontColor, "", hitInfo._fontSize);
    }

    protected void BeHitEffect(HitInfo hitInfo)
    {
        if (_spine == null)
        {
            return;
        }

        // From opaque white the tint fades to alpha 0.7, then on to 0, each over 0.1s.
        Color color = new Color(1, 1, 1, 1);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(() => color, x => { color = x; SetSpineColorShader(x); }, new Color(1, 1, 1, 0.7f), 0.1f));
        sequence.Append(DOTween.To(() => color, x => { color = x; SetSpineColorShader(x); }, new Color(1, 1, 1, 0f), 0.1f));
        // The id is unique per instance, so DOTween can look up this unit's flash by id.
        sequence.SetId("SPINE_COLOR" + GetInstanceID());
    }

    /// <summary>
    /// Bosses ignore stun.
    /// </summary>
    protected void Stun(float time)
    {
        if (_unitType == eUnitType.Boss)
        {
            return;
        }

        SetAnimation(eState.Stun, true);
        DOTween.Sequence().InsertCallback(time, () =>
        {
            // The callback can fire after the object is destroyed, and Unity's overloaded ==
            // reports a destroyed object as null.
            if (this == null || IsDeath())
            {
                return;
            }
            SetAnimation(eState.Idle, true);
        });
    }

    protected virtual void Death()
    {
        SetAnimation(eState.Death, false);
    }

    /// <summary>
    /// Deals the same hits as Attack but plays no sound.
    /// </summary>
    public virtual void AttackCopy()
    {
        for (int i = 0; i < _attackRangeColl.GetTargetList().Count; i++)
        {
            HitInfo hitInfo = new HitInfo();
            hitInfo._unitEntity = this;
            hitInfo._damage = GetDamage();
            hitInfo._fontSize = 29;
            hitInfo._fontColor = Color.white;
            _attackRangeColl.GetTargetList()[i].BeHit(hitInfo);
        }
    }

    /// <summary>
    /// An empty sound name means this unit plays no attack sound.
    /// </summary>
    public void PlayAttackSound(float volum = 1)
    {
        if (_attackSoundName.Length == 0)
            return;
        MGSound.instance.playEff(_attackSoundName, volum);
    }

    /// <summary>
    /// Creates a fresh HitInfo for each target in range at the moment of the event.
    /// </summary>
    public virtual void Attack()
    {
        PlayAttackSound();
        for (int i = 0; i < _attackRangeColl.GetTargetList().Count; i++)
        {
            HitInfo hitInfo = new HitInfo();
            hitInfo._unitEntity = this;
            hitInfo._damage = GetDamage();
            hitInfo._fontSize = 29;
            hitInfo._fontColor = Color.white;
            _attackRangeColl.GetTargetList()[i].BeHit(hitInfo);
        }
    }

    /// <summary>
    /// Expects 1 or -1. The copy keeps the size of its scale and takes only the sign.
    /// </summary>
    protected void SetDirection(int direction)
    {
        if (_spineCopy != null)
        {
            _spineCopy.transform.localScale = new Vector2(Mathf.Abs(_spineCopy.transform.localScale.x) * direction, _spineCopy.transform.localScale.y);
        }

        _attackRangeColl._transformParent.localScale = new Vector2(direction, _attackRangeColl._transformParent.localScale.y);
    }

    /// <summary>
    /// Facing and animation are applied even when the step is blocked. Only the player's team is
    /// kept between the battle bounds. The new position keeps y but sets z to 0. Example: speed 3,
    /// direction -1 and deltaTime 0.02 give a step of -0.06.
    /// </summary>
    protected void Move(int direction, eState moveState = eState.Move)
    {
        SetDirection(direction);
        SetAnimation(moveState, true);

        float moveX = this.transform.position.x + _moveSpeed * direction * Time.deltaTime;

        if (moveX < MNBattle.instance._endPosLeft && _teamType == eTeamType.My)
        {
            return;
        }

        if (moveX > MNBattle.instance._endPosRight && _teamType == eTeamType.My)
        {
            return;
        }

        _transform.position = new Vector3(moveX, this.transform.position.y);
    }

    /// <summary>
    /// The target is clamped to the battle bounds for both teams, and the duration is scaled so the
    /// speed stays constant. Example: addPosX 4 with 1 unit of room gives time2 = 0.25. The
    /// direction argument only places the afterimages; the movement itself follows GetDirection.
    /// </summary>
    protected virtual void Dash(float addPosX, float time, float direction = -1)
    {
        if (_isDash || !IsDashCoolTime())
        {
            return;
        }

        float x = _transform.position.x + GetDirection() * addPosX;

        if (x < MNBattle.instance._endPosLeft)
        {
            x = MNBattle.instance._endPosLeft;
        }
        if (x > MNBattle.instance._endPosRight)
        {
            x = MNBattle.instance._endPosRight;
        }

        float time2 = Mathf.Abs(_transform.position.x - x) / addPosX;

        _dashCoolTime = 0;
        _isDash = true;
        DashEffect(new Color(1, 1, 1, 0.5f), direction);
        // Clears the dash flag and restores the normal tint once the unit arrives.
        _transform.DOMoveX(x, time * time2).SetEase(Ease.Linear).OnComplete(() =>
        {
            _isDash = false;
            SetSpineColor(new Color(1, 1, 1, 1));
        });
    }

    /// <summary>
    /// Afterimage i starts at direction * 0.6 * (i+1) and slides back to 0 over (i+1) * time. With
    /// three images and time 0.1, the offsets are 0.6, 1.2 and 1.8, and the durations are 0.1, 0.2
    /// and 0.3 seconds. idx is a fresh copy on each pass, so each callback hides its own image.
    /// </summary>
    protected void DashEffect(Color color, float direction = -1, float time = 0.1f)
    {
        OnDash();

        for (int i = 0; i < _spineDashList.Length; i++)
        {
            int idx = i + 1;
            _spineDashList[i].gameObject.SetActive(true);
            _spineDashList[i].skeleton.SetColor(color);
            _spineDashList[i].state.SetAnimation(0, "Move", true);
            _spineDashList[i].transform.localPosition = new Vector2(direction * (idx * 0.6f), _spine.transform.localPosition.y);
            _spineDashList[i].transform.DOLocalMoveX(0, (idx * time)).OnComplete(() =>
            {
                _spineDashList[idx - 1].gameObject.SetActive(false);
            });
        }
    }

    protected virtual void OnDash() { }

    /// <summary>
    /// True only when a target is in range and no attack is already running.
    /// </summary>
    public bool UpdateAttackCheck()
    {
        if (_attackRangeColl.IsAttackRange() && _isAttackIng == false)
        {
            return true;
        }
        else if (_attackRangeColl.IsAttackRange() == false && _isAttackIng == false)
        {
            return false;
        }

        return false;
    }

    public virtual void AttackStart() { }

    public void SetAnimation(eState state, bool loop = true)
    {
        if (_isFreeze)
        {
            return;
        }

        // When the battle's move-attack option is on, the player's move states are turned into the
        // base attack state.
        if (MNBattle.instance._textMoveAttack && _teamType == eTeamType.My && Util.IsMoveState(state))
        {
            state = GetBaseAttackState();
        }

        // While stunned, only Idle is accepted, unless the unit is dead.
        if (state != eState.Idle && GetState() == eState.Stun && !IsDeath())
        {
            return;
        }

        // Requesting the current state again does not restart the clip, so a repeat attack has to
        // pass through another state, such as the Idle set by "AniEnd_Attack".
        if (GetState() == state)
        {
            return;
        }
        _myState = state;

        _spine.AnimationState.SetAnimation(0, state.ToString(), loop);

        if (state == eState.AttackAdd)
        {
            _isAttackIng = true;
            _spine.timeScale = _dashAttackSpeed;
        }
        else if (Util.IsAttackState(state))
        {
            _isAttackIng = true;
            _spine.timeScale = _attackSpeed;
            AttackStart();
        }
        else
        {
            _isAttackIng = false;
            _spine.timeScale = _idleSpeed;
        }

        if (_spineCopy != null)
        {
            // The copy plays 0.3 slower: a unit timeScale of 1.2 gives the copy 0.9.
            _spineCopy.timeScale = _spine.timeScale - 0.3f;
            _spineCopy.AnimationState.SetAnimation(0, state.ToString(), loop);
        }
    }

    public virtual void OnClickLeft() { }
    public virtual void OnClickRight() { }
    public virtual void OnClickDash() { }
    public virtual void OnClickJump() { }
    public virtual void OnIdle() { }

    /// <summary>
    /// Contact with a layer 9 object marks the unit as grounded. Leaving any layer 9 collider
    /// clears the flag.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.layer == 9)
            _isGround = true;
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.layer == 9)
            _isGround = false;
    }
}
