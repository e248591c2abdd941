using UnityEngine;
using DG.Tweening;

/// <summary>
/// The bat the dragon turns into: it flies from start to end and goes back to the pool.
/// </summary>
public class MoveBat : MonoBehaviour
{
    public void StartMove(Vector2 start, Vector2 end, float duration, int direction)
    {
        transform.position = start;
        transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * direction, transform.localScale.y, transform.localScale.z);
        transform.DOMove(end, duration).SetEase(Ease.Linear).OnComplete(() =>
        {
            MNObjectPool.instance.PushToPool("MoveBat", gameObject);
        });
    }
}
