/*
 * Prefab and cost of a tower; selling refunds half, rounded down.
 */
using System;
using UnityEngine;

[Serializable]
public class TowerBlueprint
{
    public GameObject prefab;
    public int cost;

    public int GetSellAmount()
    {
        return cost / 2;
    }
}
