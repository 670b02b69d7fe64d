/*
 * Serializable settings for one object pool: its name, prefab, size and whether that size is
 * fixed.
 */
using System;
using UnityEngine;

namespace DrabeNex
{
    [Serializable]
    public class PoolInfo
    {
        public string poolName;
        public GameObject prefab;
        public int poolSize;
        public bool fixedSize;
    }
}
