/*
 * Marker subclass that lets particle prefabs be pooled with the default behaviour.
 */
using UnityEngine;

public class PooledParticle : PoolableObject
{
}
