// The names of eState are the skeletons' animation names.
public enum eState { None, Idle, Move, Run, Attack, Attack4, AttackAdd, MoveStart, MoveEnd, Stun, Death }

public enum eTeamType { My, Enemy }

public enum eUnitType { Normal, Boss }

public enum eHitType { Normal, Projectile }

public enum eCCType { None, Stun }

public enum eProjectileType { Low, Top, Middle, Guide, Loop, Stop, None }

public enum eAttackType { None }
