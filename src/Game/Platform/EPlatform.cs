/*
 * A three-value platform enum: Editor, Android and iOS.
 */
namespace Game.Platform
{
    public enum EPlatform
    {
        Editor,
        Android,
        iOS,
    }
}
