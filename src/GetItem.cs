using UnityEngine;
using DG.Tweening;

/// <summary>
/// A dropped gem: it hops up, fades out in about a second and goes back to the pool.
/// </summary>
public class GetItem : MonoBehaviour
{
    public SpriteRenderer _sprGem;

    public void Init(Item item)
    {
        _sprGem.sprite = MNRes.instance.GetGem(item);
        _sprGem.color = new Color(_sprGem.color.r, _sprGem.color.g, _sprGem.color.b, 1f);

        // A small random x keeps several gems of one drop apart.
        Vector3 endPos = new Vector3(transform.position.x + Random.Range(-0.8f, 0.8f), transform.position.y + 1f, transform.position.z);
        transform.DOJump(endPos, 1f, 1, 1f);
        _sprGem.DOFade(0f, 1f).OnComplete(() =>
        {
            MNObjectPool.instance.PushToPool("GetItem", gameObject);
        });
    }
}
