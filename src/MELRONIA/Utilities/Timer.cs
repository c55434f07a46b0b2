/*
 * Counts calls to Update rather than time. Start arms it, each Update decrements, and the result
 * becomes DONE once the configured count of Updates has passed.
 */
namespace MELRONIA.Utilities
{
    public class Timer
    {
        private readonly int value;
        private int currentValue;
        public RESULT result;
        public enum RESULT
        {
            READY = 0,
            STARTED,
            CONTINUE_TO_NEXT,
            DONE,
            INIT = READY
        }

        public Timer(int value) { this.value = value; }
        public void Start()
        {
            // Adding one makes Timer(2) report CONTINUE_TO_NEXT, CONTINUE_TO_NEXT, then DONE on
            // the third Update.
            currentValue = value+1;
            result = RESULT.STARTED;
        }
        public bool Active()
        {
            // A timer is active from Start until an Update reports DONE or Reset returns it to
            // READY.
            return result == RESULT.CONTINUE_TO_NEXT || result == RESULT.STARTED;
        }

        public RESULT Update()
        {
            currentValue--;
            return Completed() ? result = RESULT.DONE : result = RESULT.CONTINUE_TO_NEXT;
        }

        private bool Completed()
        {
            return currentValue == 0;
        }

        public void Reset()
        {
            result = RESULT.READY;
            currentValue = 0;
        }

    }
}
