/*
 * Floating damage number taken from an object pool. ActDamage raises the text 155 units above its
 * current local position, hops it sideways, fades it out and pushes it back to the "DamageText"
 * pool.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DamageText : MonoBehaviour
{
    public Text _textDamage = default;
    public CanvasGroup _cg;
    public Color txtColor;

    public GameObject go;

    void Awake()
    {
        // Falls back to its own GameObject and caches the CanvasGroup that the fade drives.
        if (go == null)
        {
            go = gameObject;
        }

        _cg = GetComponent<CanvasGroup>();
    }

    public void ActDamage(int damage, Color color = default, string damageStr = "", int fontSize = 35) {
        go.SetActive(true);
        // Passing no color (the default, transparent black) uses txtColor instead.
        if (color.Equals(default))
        {
            _textDamage.color = txtColor;
        }
        else
        {
            _textDamage.color = color;
        }

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 155f, 0f);
        _cg.alpha = 1f;
        // For example, damageStr "" and damage 120 give " -120".
        _textDamage.text = string.Format("{0} -{1}",damageStr, damage);
        _textDamage.fontSize = fontSize;

        int rndX = 0;
        // Random.Range(1, 3) returns 1 or 2, so the hop goes right or left with equal odds.
        if(Random.Range(1,3) == 1)
        {
            rndX = Random.Range(10, 20);
        }
        else
        {
            rndX = Random.Range(-10, -20);
        }
        
        // A 0.5 s jump of height 40 to 49 is followed by a 0.15 s fade; the object returns to the
        // pool only after both finish.
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOLocalJump(new Vector3(transform.localPosition.x + rndX, transform.localPosition.y, transform.localPosition.z), Random.Range(40, 50), 1, 0.5f));
        seq.Append(DOTween.To(() => _cg.alpha, x => _cg.alpha = x, 0f, 0.15f));
        seq.AppendCallback(() =>
        {
            MNObjectPool.instance.PushToPool("DamageText", this.gameObject);
        });
    }
}
