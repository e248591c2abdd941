/*
 * Gives a UI element a press-and-release scale animation with DOTween and plays a click sound.
 * Pointer down shrinks the element by 0.1 on each axis. Pointer up, pointer exit and end drag all
 * route through OnPointerClick, which plays a bounce that settles back at the scale recorded in
 * Awake. SetUpdate(true) lets the tweens run while the game's time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class BtnScale : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler, IDragHandler, IEndDragHandler
{
    private Button _btn;
    private Transform _tsBtn;
    private Vector3 _vecScale;
    public bool _aniScale = true;
    public Transform _scaleObj;

    /// <summary>
    /// _scaleObj, when set, replaces the button's own transform as the animated object. The scale
    /// read here becomes the rest size for every tween.
    /// </summary>
    private void Awake()
    {
        _btn = GetComponent<Button>();
        if (_scaleObj != null)
        {
            _tsBtn = _scaleObj;
        }
        else
        {
            _tsBtn = _btn.transform;
        }
        _vecScale = _tsBtn.localScale;
    }

    public void OnDrag(PointerEventData p)
    {
        return;
    }

    public void OnEndDrag(PointerEventData p)
    {
        OnPointerClick(p);
    }

    public void OnPointerUp(PointerEventData p)
    {
        OnPointerClick(p);
    }

    public void OnPointerExit(PointerEventData p)
    {
        OnPointerClick(p);
    }

    public void OnPointerClick(PointerEventData p)
    {
        if (_aniScale)
        {
            ActScale();
        }

        MGSound.instance.PlaySingleEff("click");
    }

    public void OnPointerDown(PointerEventData p)
    {
        if (_aniScale)
        {
            _tsBtn.DOScale(new Vector3(_vecScale.x - 0.1f, _vecScale.y - 0.1f, _vecScale.z - 0.1f), 0.15f).SetUpdate(true);
        }
    }

    public void ActScale()
    {
        // Stops any running press tween first, so it cannot overwrite the bounce sequence.
        _tsBtn.DOKill();

        // The bounce grows to rest +0.15, shrinks to rest -0.1, then returns to rest, taking 0.1s
        // per step (0.3s in total).
        Sequence mySequence = DOTween.Sequence();
        mySequence.SetUpdate(true);
        mySequence.Append(_tsBtn.DOScale(new Vector3(_vecScale.x + 0.15f, _vecScale.y + 0.15f, _vecScale.z + 0.15f), 0.1f));
        mySequence.Append(_tsBtn.DOScale(new Vector3(_vecScale.x - 0.1f, _vecScale.y - 0.1f, _vecScale.z - 0.1f), 0.1f));
        mySequence.Append(_tsBtn.DOScale(new Vector3(_vecScale.x, _vecScale.y, _vecScale.z), 0.1f));
    }
}
