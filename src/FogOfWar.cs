/*
 * Empty component with no fields and no behaviour.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class FogOfWar : MonoBehaviour
{
}
