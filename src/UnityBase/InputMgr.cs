namespace UnityBase
{
    /// <summary>
    /// Base of the game's input manager (UB.inputMgr); the framework itself reads no input.
    /// </summary>
    public class InputMgr
    {
    }
}
