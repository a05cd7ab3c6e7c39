// Stand-in for the Facebook Unity SDK (Facebook.Unity.FB): no network, records calls.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static int InitCount; // host hook: number of Init calls
        public static int ActivateAppCount; // host hook: number of ActivateApp calls

        // Marks the SDK initialized and calls back at once.
        public static void Init(InitDelegate onInitComplete = null)
        {
            InitCount++;
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            ActivateAppCount++;
        }

        // Called by EngineLoop.Reset: back to a fresh, uninitialized SDK with no recorded calls
        internal static void Reset()
        {
            IsInitialized = false;
            InitCount = 0;
            ActivateAppCount = 0;
        }
    }
}
