/*
 * Exposes GenericPool for plain PooledObject prefabs and adds no behaviour of its own.
 */
using UnityEngine;

namespace Pool {
	public class ObjectPool : GenericPool<PooledObject>
    {
	}
}
