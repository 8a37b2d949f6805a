using UnityEngine;

/// <summary>
/// The touchpad animation of the stick steps. Its clips are art that is not in the tree, so Play has nothing to play.
/// </summary>
public class PadIndicator_5 : MonoBehaviour
{
    public enum Direction
    {
        d_up,
        d_down,
        d_left,
        d_right,
    }

    public void Play(Direction direction)
    {
    }
}
