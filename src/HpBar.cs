using UnityEngine;

public class HpBar : MonoBehaviour
{
    public Transform _tsGauge;

    private UnitEntity _unit;

    public void Init(UnitEntity unit)
    {
        _unit = unit;
        RefreshHp();
    }

    /// <summary>
    /// The gauge's x scale is the unit's hp share.
    /// </summary>
    public void RefreshHp()
    {
        float percent = Mathf.Clamp01(_unit.GetHpPercent());
        _tsGauge.localScale = new Vector3(percent, _tsGauge.localScale.y, _tsGauge.localScale.z);
    }
}
