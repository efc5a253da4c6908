/*
 * Reads index-addressed values, raw or typed, and tests them with predicates.
 */
using System;

interface IPredicateChecker
{
    bool Test<T>(int index, Predicate<T> predicate);
    bool TryGet(int index, out object value);
    bool TryGetValue<T>(int index, out T value);
}
