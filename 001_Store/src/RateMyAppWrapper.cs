/*
 * Declares RateMyAppWrapper as an empty plain class with no members.
 */
using UnityEngine;

public class RateMyAppWrapper
{
}
