/// <summary>
/// Names three positions for a node: left, middle and right.
/// </summary>
public enum NodePosition
{
    LEFT, MIDDLE, RIGHT

}
