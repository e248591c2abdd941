/*
 * Plays a timed target marker over `time` seconds. The sprite fades in to 0.6 alpha during the
 * first quarter while the point sinks from 0.7 to 0.12. At 70% the point hides and the sprite
 * fades out over another 10%, then the object returns to the "EndPos" pool.
 */
using DG.Tweening;
using UnityEngine;

public class EndPos : MonoBehaviour {
    [SerializeField]
    SpriteRenderer _spr;
    [SerializeField]
    GameObject _gameObject;
    [SerializeField]
    Transform _tsPoint;
    [SerializeField]
    Transform _txScale;

    public void Init(float time, float scale = 0.7f) {
        _gameObject.SetActive(true);
        _tsPoint.gameObject.SetActive(true);
        // Scales above 3 cap only the height: a scale of 5 gives (5, 3, 5).
        if (scale <= 3f) {
            _txScale.localScale = new Vector3(scale, scale, scale);
        } else {
            _txScale.localScale = new Vector3(scale, 3f, scale);
        }
        _spr.color = new Color(_spr.color.r, _spr.color.g, _spr.color.b, 0f);
        _tsPoint.localPosition = new Vector2(0f, 0.7f);

        _tsPoint.DOLocalMoveY(0.12f, time * .9f);
        DOTween.ToAlpha(() => _spr.color, x => _spr.color = x, 0.6f, time * 0.25f);

        DOTween.Sequence().InsertCallback(time * .7f, () => {
            // Each callback stops if the component was destroyed in the meantime.
            if (this == null) {
                return;
            }
            _tsPoint.gameObject.SetActive(false);
            DOTween.ToAlpha(() => _spr.color, x => _spr.color = x, 0f, time * 0.1f)
              .OnComplete(() => {
                  if (this == null) {
                      return;
                  }
                  MNObjectPool.instance.PushToPool("EndPos", _gameObject);
              });
        });
    }


}
