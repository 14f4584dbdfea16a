// Stand-in for WPF's System.Windows.MessageBox, which does not run here:
// Show writes the text to standard error, so an error stays visible.
using System;

namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            Console.Error.WriteLine(messageBoxText);
        }
    }
}
