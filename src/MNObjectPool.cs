using System.Collections.Generic;
using UnityEngine;
using DesignPattern;

/// <summary>
/// Reuses objects by name: a pushed object waits inactive until the next pop of its name, and a
/// pop with nothing waiting copies the prefab of that name.
/// </summary>
public class MNObjectPool : Singleton<MNObjectPool>
{
    public List<GameObject> _prefabs = new List<GameObject>();

    private Dictionary<string, List<GameObject>> _pool = new Dictionary<string, List<GameObject>>();

    public GameObject PopFromPool(string name)
    {
        List<GameObject> list;
        if (_pool.TryGetValue(name, out list))
        {
            while (list.Count > 0)
            {
                GameObject go = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
                if (go != null)
                {
                    go.SetActive(true);
                    return go;
                }
            }
        }

        GameObject prefab = _prefabs.Find(p => p.name == name);
        GameObject ob = Instantiate(prefab);
        ob.name = name;
        ob.SetActive(true);
        return ob;
    }

    public void PushToPool(string name, GameObject go)
    {
        go.SetActive(false);

        List<GameObject> list;
        if (!_pool.TryGetValue(name, out list))
        {
            list = new List<GameObject>();
            _pool.Add(name, list);
        }
        // Pushing the same object twice must not let two pops hand it out.
        if (!list.Contains(go))
        {
            list.Add(go);
        }
    }
}
