/*
 * Helpers for map generation and A*: an in-place shuffle, a count of true genes and a search for
 * the open node with the lowest F.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using UnityEngine;

public static class Utility
{
    public static T[] ShuffleArray<T>(T[] array, System.Random random)
    {
        for (int i = 0; i < array.Length; i++)
        {
            // Next(i, length) picks from i to length - 1, so an element may stay in place; every
            // order is equally likely.
            int randomIndex = random.Next(i, array.Length);
            T tmp = array[i];
            array[i] = array[randomIndex];
            array[randomIndex] = tmp;
        }
        return array;
    }

    public static int GetNumObstacles(bool[] genes)
    {
        return genes.Where(g => g).Count();
    }

    public static Node GetNodeWithMinimumF(List<Node> list)
    {
        if (list == null || list.Count == 0)
        {
            return null;
        }

        Node minimal = list[0];

        for (int i = 1; i < list.Count; i++)
        {
            // Strict less-than keeps the earliest node on a tie; an empty or null list returns
            // null.
            if (list[i].F < minimal.F)
            {
                minimal = list[i];
            }
        }

        return minimal;
    }
}
