/*
 * Each Awake sets the static instance to itself, so the last one awakened wins.
 */
using UnityEngine;

namespace DesignPattern
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T instance;

        protected virtual void Awake()
        {
            instance = this as T;
        }
    }
}
