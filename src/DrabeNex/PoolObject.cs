/*
 * Tags an object with the name of its pool and whether it is currently pooled.
 */
using UnityEngine;

namespace DrabeNex
{
    public class PoolObject : MonoBehaviour
    {
        public string poolName;
        public bool isPooled = false;
    }
}
