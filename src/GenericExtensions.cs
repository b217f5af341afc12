/*
 * Adds an IsNullOrEmpty check to any non-generic collection, where a null reference counts as
 * empty.
 */
using System.Collections;
using UnityEngine;

public static class GenericExtensions
{
    public static bool IsNullOrEmpty(this ICollection collection)
    {
        return (collection == null || collection.Count == 0);
    }
}
