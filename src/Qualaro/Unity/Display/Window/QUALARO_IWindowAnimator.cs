/*
 * Coroutines animating a window's open and close, defaulting to 0.4 duration and 0.2 delay; only
 * opening takes a callback.
 */
using System.Collections;

namespace Qualaro.Unity.Display.Window
{
    public interface QUALARO_IWindowAnimator
    {
        IEnumerator PlayOpen(QUALARO_Window window, float duration = 0.4f, float delay = 0.2f, System.Action callack = null);
        IEnumerator PlayClose(QUALARO_Window window, float duration = 0.4f, float delay = 0.2f);
    }
}
