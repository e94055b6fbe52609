/*
 * Names the six axis directions, with None first, so it is the default value.
 */
using UnityEngine;

public enum Direction
{
    None,
    Up,
    Down,
    Left,
    Right,
    Forward,
    Backward
}
