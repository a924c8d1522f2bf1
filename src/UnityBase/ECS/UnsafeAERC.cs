/*
 * Counts retains with a plain integer and ignores the owner, so duplicates and unknown owners pass
 * unchecked, and releasing more often than retaining makes the count negative.
 */
namespace UnityBase.ECS
{
    public class UnsafeAERC : IAERC
    {
        private int _retainCount;

        public int retainCount
        {
            get
            {
                return _retainCount;
            }
        }

        public void Release(object owner)
        {
            _retainCount -= 1;
        }

        public void Retain(object owner)
        {
            _retainCount += 1;
        }
    }
}
