/*
 * Six axis neighbours, then eight pairing a horizontal side with Up or Down.
 */
using UnityEngine;

public enum Neighbour
{
    Forward,
    Backward,
    Left,
    Right,
    Up,
    Down,
    ForwardUp,
    ForwardDown,
    BackwardDown,
    BackwardUp,
    LeftDown,
    LeftUp,
    RightDown,
    RightUp
}
