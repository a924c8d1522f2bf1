namespace SceneBase.Motion
{
    /// <summary>
    /// What a move component is heading for: nothing, a followed transform, or a fixed point.
    /// </summary>
    public static class MoveType
    {
        public const int Idle = 0;
        public const int Target = 1;
        public const int Dest = 2;
    }
}
