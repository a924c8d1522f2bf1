namespace Game.Comp
{
    /// <summary>
    /// Called when a move ends: the scene object's id, and true on arrival, false when cut short.
    /// </summary>
    public delegate void MoveEndCallBack(int id, bool success);
}
