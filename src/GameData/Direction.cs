namespace InfiniteCave.GameData
{
    /// <summary>
    /// The way a character faces or walks on the map.
    /// </summary>
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }
}
