using UnityBase;

namespace Game
{
    /// <summary>
    /// The game's input manager (GI.inputMgr, also UB.inputMgr). Input is read where it is used.
    /// </summary>
    public class GInputMgr : InputMgr
    {
    }
}
