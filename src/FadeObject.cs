/*
 * Holds a start position, an end position and an activation flag, all set through the constructor
 * and kept in public fields.
 */
using UnityEngine;

public class FadeObject  
{
    public Vector2 fromPosition;
    public Vector2 toPosition;
    public bool activate;

    public FadeObject(Vector2 fromPosition, Vector2 toPosition, bool activate)
    {
        this.fromPosition = fromPosition;
        this.toPosition = toPosition;
        this.activate = activate;
    }
}
