/*
 * Wraps native functions for showing and closing a web view, tracking its shown flag and copying
 * text to the clipboard. Each public wrapper skips the native call when running in the macOS
 * editor, so there the calls do nothing and IsShowWebView returns false.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class BindAdTool
{
    /// <summary>
    /// "__Internal" resolves these symbols from the player executable itself rather than a separate
    /// library, so they exist only in builds that include the native code.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void _ShowWebActivityWithButton(string url);

    [DllImport("__Internal")]
    private static extern void _ShowWebActivity(string url);

    [DllImport("__Internal")]
    private static extern void _CloseWebView();

    [DllImport("__Internal")]
    private static extern void _SetShowWebActivity(bool show);

    [DllImport("__Internal")]
    private static extern bool _IsShowWebActivity();

    [DllImport("__Internal")]
    private static extern int _CopyText(string inputText);

    public static bool hasNotification()
    {
        return false;
    }

    public static void clearHasNotification()
    {

    }

    public static void ShowWebViewWithCloseButton(string url)
    {
        if (Application.platform != RuntimePlatform.OSXEditor)
        {
            _ShowWebActivityWithButton(url);
        }
    }

    public static void showWebView(string url)
    {
        if (Application.platform != RuntimePlatform.OSXEditor)
        {
            _ShowWebActivity(url);
        }
    }

    public static void closeWebView()
    {
        if (Application.platform != RuntimePlatform.OSXEditor)
        {
            _CloseWebView();
        }
    }

    public static bool IsShowWebView()
    {
        // Outside the macOS editor the shown flag is held on the native side and changed through
        // SetShowWebView.
        if (Application.platform != RuntimePlatform.OSXEditor)
        {
            return _IsShowWebActivity();
        }
        else
        {
            return false;
        }
    }


    public static void SetShowWebView(bool show)
    {
        if (Application.platform != RuntimePlatform.OSXEditor)
        {
            _SetShowWebActivity(show);
        }
    }

    public static void CopyText(string inputText)
    {
        // The native call's int result is discarded.
        if (Application.platform != RuntimePlatform.OSXEditor)
        {
            _CopyText(inputText);
        }
    }
}
