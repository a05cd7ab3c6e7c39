// Stand-in for the CrossPromo plug-in (namespace CrossPromo): no UI, no network; keeps the options and state it is given.
using UnityEngine;

namespace CrossPromo
{
    public delegate void StandardDelegate();

    public delegate void RequestFocusDelegate(StandardDelegate onFocusGranted);

    public enum PlatformID
    {
        undef,
        ios,
        google,
        amazon,
        windows
    }

    // Both naming styles the callers use live in one enum; each name is its own state.
    public enum State
    {
        hide,
        start,
        full,
        Hidden,
        Loading,
        Showing
    }

    public class Options
    {
        public PlatformID platform;
        public string id;
        public bool parentalMode;
        public string language;
        public string pathSaveFile;
        public int refreshInterval;
        public bool fadeMode;
        public bool setCanvasOrder;
        public int canvasOrderFull;
        public int canvasOrderStandard;
        public string textStartButton;
        public string textTitleBanner;
        public string textParentPopup;
        public string textParentButton;
        public Font fontStartButton;
        public Font fontStartButtonCounter;
        public Font fontParentPopup;
        public Font fontParentButton;
        public Font fontTitleBanner;
        public Font fontParentCounter;
        public string urlFacebookBrowser;
        public string urlFacebookApp;
        public RequestFocusDelegate requestFocusCallback;
        public StandardDelegate releaseFocusCallback;
    }

    public class CrossPromo
    {
        internal static bool initialized;
        internal static State state = State.Hidden;

        public static Options CurrentOptions { get; private set; } // host hook: the options of the last Init, null before

        public static void Init(Options options)
        {
            CurrentOptions = options;
            initialized = true;
        }

        public static void SetState(State state)
        {
            CrossPromo.state = state;
        }

        // Called by EngineLoop.Reset: not initialized, no options, state Hidden
        internal static void Reset()
        {
            initialized = false;
            state = State.Hidden;
            CurrentOptions = null;
        }
    }

    public class CrossPromoUI
    {
        public static bool IsInit()
        {
            return CrossPromo.initialized;
        }

        public static State GetState()
        {
            return CrossPromo.state;
        }

        public static void SetState(State state)
        {
            CrossPromo.state = state;
        }
    }
}
