/*
 * Holds a slot's index, item and flag, and caches its RectTransform on Awake.
 */
using UnityEngine;

public class CellSlot : MonoBehaviour {
    public int _idx;
    public UiItem _uiItem;

    public RectTransform _rt;
    public bool _isMySlot;

    void Awake() {
        _rt = GetComponent<RectTransform>();
    }
}
