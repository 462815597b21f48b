/*
 * Settings for a level set in the inspector: player ship, weapon ids, and whether winning unlocks
 * the ultimate shield and EMP.
 */
using UnityEngine;

public class LevelConfig : MonoBehaviour
{
    public int PlayerShipId;
    public int[] Weapons;
    public bool UltimateShield;
    public bool UltimateEMP;
}
