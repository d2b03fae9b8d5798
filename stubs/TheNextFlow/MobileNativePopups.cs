// Stand-in for the native popup plug-in (TheNextFlow.UnityPlugins): an alert dialog is kept open until the host answers it.
using System;
using System.Collections.Generic;

namespace TheNextFlow.UnityPlugins
{
    public static class MobileNativePopups
    {
        /// Host side: an open dialog.
        public class Dialog
        {
            public string Title;
            public string Message;
            public string[] Buttons;
            internal Action[] actions;
        }

        static readonly List<Dialog> open = new List<Dialog>();

        internal static void Forget()
        {
            open.Clear();
        }

        /// Host side: the dialog on top (opened last), or null.
        public static Dialog Pending
        {
            get { return open.Count > 0 ? open[open.Count - 1] : null; }
        }

        /// Host side: presses the first button (yes) or the second (no; a one-button dialog is then dismissed without its
        /// callback) of the pending dialog, closing it. False when no dialog is open.
        public static bool Answer(bool yes)
        {
            Dialog dialog = Pending;
            if (dialog == null)
            {
                return false;
            }
            open.Remove(dialog);
            int index = yes ? 0 : 1;
            UnityEngine.Debug.Log("[popup] answered " + (index < dialog.Buttons.Length ? dialog.Buttons[index] : "(dismissed)"));
            if (index < dialog.actions.Length && dialog.actions[index] != null)
            {
                dialog.actions[index]();
            }
            return true;
        }

        public static void OpenAlertDialog(string title, string message, string cancel, Action onCancel)
        {
            Open(new Dialog { Title = title, Message = message, Buttons = new[] { cancel }, actions = new[] { onCancel } });
        }

        public static void OpenAlertDialog(string title, string message, string accept, string cancel, Action onAccept, Action onCancel)
        {
            Open(new Dialog { Title = title, Message = message, Buttons = new[] { accept, cancel }, actions = new[] { onAccept, onCancel } });
        }

        static void Open(Dialog dialog)
        {
            open.Add(dialog);
            UnityEngine.Debug.Log("[popup] " + dialog.Title + ": " + dialog.Message + " [" + string.Join("] [", dialog.Buttons) + "]");
        }
    }
}

namespace TheNextFlow.UnityPlugins.ShareText
{
    /// The plug-in's share namespace, which src imports but whose members it does not call.
    public static class ShareTextPlugin
    {
    }
}
