/*
 * Shows a native mail compose dialog through an Android Java plugin and lets callers poll whether
 * the dialog has closed and whether it was completed.
 */
using UnityEngine;
using System.Security.Cryptography;

public static class MailClient
{
	private static AndroidJavaObject _mailClientViewPlugin = null;
    /// <summary>
    /// Creates the plugin object on first use and reuses it afterwards.
    /// </summary>
    private static AndroidJavaObject plugin
    {
        get
        {
            if (_mailClientViewPlugin == null)
            {
                _mailClientViewPlugin = new AndroidJavaObject("jp.co.meldavel.mailclientview.MailClientView");
            }
            return _mailClientViewPlugin;
        }
    }

    public static void showPopUpMailDialog(string recipients, string message, string subject, string imagePath)
    {
        // The plugin's argument order differs from this method's: message, subject, recipients,
        // imagePath.
        plugin.Call("popUpMailDialogWithMessage", message, subject, recipients, imagePath);
    }

    public static bool isMailDialogFinished()
    {
        return plugin.Call<bool>("isMailDialogFinished");
    }

    public static bool isMailDialogCompleted()
    {
        return plugin.Call<bool>("isMailDialogCompleted");
    }
}
