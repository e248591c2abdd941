/*
 * Each frame moves this object to the target's x position while keeping its own y and z; with no
 * target set, it stays where it is.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [SerializeField] private Transform _tsTarget;
    [SerializeField] private Transform _transform;

    private void Awake()
    {
        _transform = transform;
    }

    private void Update()
    {
        if (_tsTarget == null)
        {
            return;
        }

        _transform.position = new Vector3(_tsTarget.position.x, _transform.position.y, _transform.position.z);
    }

}
