/*
 * The player-controlled unit: each frame it reads keys and on-screen button flags to move, dash
 * and auto-attack the nearest target in range. Attacks spawn pooled projectiles whose count and
 * kinds depend on test flags in the battle manager. Being hit stuns briefly and grants a blinking
 * invincibility window, and hits are ignored while dashing, stunned, invincible or dead.
 */
using UnityEngine;
using DG.Tweening;


public class UnitHero : UnitEntity
{

    float _attackCoolTime;
    float _attackMaxCool;
    [SerializeField] GameObject _goFxJump;
    [SerializeField] AttackRangeColl _dashCollider;
    /// <summary>
    /// Set by key movement and the click handlers, and cleared only by OnIdle; while true the unit
    /// neither attacks nor returns to idle.
    /// </summary>
    bool _isMove = false;
    int _jumpCnt = 0;
    bool _onClickJump = false;
    bool _onClickLeftMove = false;
    bool _onClickRightMove = false;
    [SerializeField] Projectile[] _loopProjectile;
    bool _isInvi = false;

    protected override void Start()
    {
        base.Start();
        _dashCollider.Init(this);
    }

    void Update()
    {
        if(MNBattle.instance._stop){
            return;
        }

        if (GetState() == eState.Stun){
            return;
        }

        if(IsDeath()){
            return;
        }

        // The dash cooldown only counts while alive, not stunned and not dashing.
        UpdateDashCoolTime();
        // 이동
        if(Input.GetKey(KeyCode.A) || _onClickLeftMove){
            Move(-1, eState.Move);
            _isMove = true;
        }
        if(Input.GetKey(KeyCode.D) || _onClickRightMove){
            Move(+1, eState.Move);
            _isMove = true;
        }
        // Attacking needs no movement and no dash; with no ready target the unit falls back to
        // Idle unless an attack animation is still playing.
        if(!_isMove && !IsDash()){
            // 공격
            var nearTarget = _attackRangeColl.GetNearTarget();
            if (UpdateAttackCheck() && nearTarget != null){
                // Face the target: a target at smaller x turns the unit to -1.
                if(GetPosition().x > nearTarget.GetPosition().x){
                    SetDirection(-1);
                }
                else{
                    SetDirection(+1);
                }
                SetAnimation(GetBaseAttackState());
            }
            else{
                if(!_isAttackIng){
                    SetAnimation(eState.Idle);
                }
            }
        }

        if(Input.GetKeyDown(KeyCode.W) || _onClickJump){
            Dash(2.5f, 0.3f);
        }

        // _onClickJump keeps requesting Dash each frame until the unit is on the ground, where it
        // is cleared along with the jump count.
        if(IsGround()){
            _onClickJump = false;
            _jumpCnt = 0;
            _goShadow.SetActive(true);
        }
    }


    public void SetLoopProjectile(){

        if(MNBattle.instance._testLoopProjectile){
            // Loop projectile i starts i * 0.333 s in, e.g. the third after about 1 s, so they are
            // spread around the path; idx copies i for the closure.
            for(int i = 1; i <= _loopProjectile.Length; ++i){
                int idx = i;
                var seq = DOTween.Sequence();
                seq.InsertCallback(idx * 0.333f, () =>{
                    var hi = GetBaseHitInfo();
                    hi._projectileType = eProjectileType.Loop;
                    _loopProjectile[idx - 1].Init(this, hi);
                    Vector3[] targetLocalPath = { new Vector3(0, -1.06f, 0), new Vector3(3, -0.25f - (.2f), 0), new Vector3(0, 0.16f, 0), new Vector3(-3, -0.25f - (.2f), 0) };
                    // Each starts at the last path point and loops the closed Catmull-Rom path
                    // forever, one lap per second.
                    _loopProjectile[idx - 1].transform.localPosition = targetLocalPath[targetLocalPath.Length -1];
                    _loopProjectile[idx - 1].transform.DOLocalPath(targetLocalPath, 1, PathType.CatmullRom, PathMode.TopDown2D, 7).SetEase(Ease.Linear).SetLoops(-1);
                });
            }
        }
        else{
            // With the test flag off, every loop projectile is just hidden.
            for(int i = 0; i < _loopProjectile.Length; ++i){
                _loopProjectile[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Always fires one projectile with the given hit; the guided and multi flags add extra ones,
    /// each with its own copied HitInfo, so changing the type leaves the shared one alone.
    /// </summary>
    void AttackProjectile(HitInfo hitInfo, bool copy = false){

        Vector2 pos = _tsAttackPos.position;
        // copy shifts the spawn point 0.3 units left.
        if(copy){
            pos = new Vector2(pos.x -0.3f, pos.y);
        }

        if(MNBattle.instance._testGuideProjectile){
            var nearTarget = MNBattle.instance.GetNearTarget();
            if(nearTarget != null){
                var obj = MNObjectPool.instance.PopFromPool("AssassinProjectile");
                obj.transform.localScale = new Vector3(1,1,1);
                obj.transform.position = pos;
                var hi = new HitInfo();
                hi.CopyData(hitInfo);
                hi._projectileType = eProjectileType.Guide;
                obj.GetComponent<AssassinProjectile>().Init(this, hi, nearTarget);
            }
        }

        if(MNBattle.instance._testMulti){
            for(int i = 1; i < 3; ++i)
            {
                var obj = MNObjectPool.instance.PopFromPool("AssassinProjectile");
                obj.transform.localScale = new Vector3(1,1,1);
                obj.transform.position = pos;
                var hi = new HitInfo();
                hi.CopyData(hitInfo);
                // i runs 1 and 2, cast directly to the projectile type enum values 1 and 2.
                hi._projectileType = (eProjectileType)i;
                obj.GetComponent<AssassinProjectile>().Init(this, hi);
            }
        }

        {
            var obj = MNObjectPool.instance.PopFromPool("AssassinProjectile");
            obj.transform.localScale = new Vector3(1,1,1);
            obj.transform.position = pos;
            obj.GetComponent<AssassinProjectile>().Init(this, hitInfo);
        }
    }

    public override void AttackCopy(){
        HitInfo hi = GetBaseHitInfo();
        hi._fontColor = new Color(0.35f, 0.35f, 0.35f, 1); 
        // Half damage, truncated: 15 becomes 7.
        hi._damage = (int)(hi._damage * 0.5f);
        AttackProjectile(hi, false);
    }

    HitInfo GetBaseHitInfo(){
        var hitInfo = new HitInfo();
        hitInfo._damage = GetDamage();
        hitInfo._hitType = eHitType.Projectile;
        hitInfo._fontSize = 30;
        hitInfo._fontColor = Color.white;
        hitInfo._unitEntity = this;
        return hitInfo;
    }

    public override void Attack(){
        PlayAttackSound(0.6f);
        var hitInfo = GetBaseHitInfo();
        AttackProjectile(hitInfo, false);
    }

    protected override void Death()
    {
        CvsBattle.instance.ShowContinuePopup();
        base.Death();
    }

    public override bool BeHit(HitInfo hitInfo)
    {
        if(IsDeath()){
            return false;
        }

        if(_isInvi){
            return false;
        }

        if(eState.Stun == GetState()){
            return false;
        }

        if(IsDash()){
            return false;
        }

        // A valid hit stuns for 0.05 s and then gives 0.7 s of invincibility before the base class
        // applies it.
        Stun(0.05f);

        SetInvi(0.7f);
        return base.BeHit(hitInfo);
    }

    /// <summary>
    /// Starts the blink loop and, after time seconds, kills it by its id, clears the shader tint
    /// and drops invincibility.
    /// </summary>
    public void SetInvi(float time){
        _isInvi = true;
        InViFx();

        var seq = DOTween.Sequence();
        seq.InsertCallback(time, () => 
        {
            DOTween.Kill("INVI"+GetInstanceID());
            SetSpineColorShader(new Color(1,1,1,0));
            _isInvi = false;
        });
    }

    void InViFx(){
        Color color = new Color(1, 1, 1, 0);
        var seq = DOTween.Sequence();
        seq.SetLoops(-1);
        // The id is per instance, so SetInvi kills only this unit's blink; each cycle fades alpha
        // to 0.7 and back in 0.3 s.
        seq.SetId("INVI"+GetInstanceID());
        seq.Append(DOTween.To(()=> color, x=> { color = x; SetSpineColorShader(x); }, new Color(1, 1, 1, 0.7f), 0.15f));
        seq.Append(DOTween.To(()=> color, x=> { color = x; SetSpineColorShader(x); }, new Color(1, 1, 1, 0.0f), 0.15f));
    }

    protected override void OnDash()
    {
        SetAnimation(eState.Move);
        // Turning the effect off then on restarts it even if it was still showing.
        _goFxJump.SetActive(false);
        _goFxJump.SetActive(true);
        var seq = DOTween.Sequence();
        seq.InsertCallback(0.3f, () =>
        {
            _goFxJump.SetActive(false);
        });
        SetSpineColor(new Color(1,1,1,0.5f));
    }

    void UpdateDashCoolTime(){
        // No time is added while dashing or while IsDashCoolTime() is true.
        if(IsDash() || IsDashCoolTime()){
            return;
        }

        _dashCoolTime += Time.deltaTime;
    }

    /// <summary>
    /// Click movement is refused while dashing, stunned or dead.
    /// </summary>
    bool ClickCheck(){
        if(IsDash()){
            return false;
        }
        if(GetState() == eState.Stun){
            return false;
        }
        if(GetState() == eState.Death){
            return false;
        }
        return true;
    }

    public override void OnClickLeft()
    {
        if(!ClickCheck()){
            return;
        }
        _onClickLeftMove = true;
        _onClickRightMove = false;
        _isMove = true;
    }

    public override void OnClickRight()
    {
        if(!ClickCheck()){
            return;
        }
        _onClickRightMove = true;
        _onClickLeftMove = false;
        _isMove = true;
    }


    public override void OnIdle()
    {
        _onClickLeftMove = false;
        _onClickRightMove = false;
        _isMove = false;
    }

    public override void OnClickDash()
    {
        // Also sets the flag Update reads, so the dash request repeats until landing.
        _onClickJump = true;
        Dash(2.5f, 0.3f);
    }

    public override void OnClickJump()
    {
        _onClickJump = true;
        Dash(2.5f, 0.3f);
    }

}
