/*
 * Keyboard filtering for numeric text boxes, plus shared ids. KeyDown takes the event args of a
 * TextBox key press and sets e.Handled to keep a key out of the box. It lets through digits, one
 * decimal point, one slash, each quote mark once, and editing keys. The static ComboRigID,
 * ComboJobID and ClientID values are filled by MainMenu.RetrieveIDs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ExInspectionSurveyApp.Classes
{
    public static class Validations
    {
        public static void KeyDown(KeyEventArgs e, TextBox MyText)
        {
            // IsShift decides whether Oem7 counts as the double or the single quote character on a
            // US layout.
            bool IsShift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            // Allow only numbers, decimal point, slash and quotes
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // With Shift held, only the quote key is allowed
                if (e.Key != Key.Oem7)
                {
                    e.Handled = true;
                    return;
                }
            }
            // Any key outside this set, including letters and Delete, is blocked before the
            // duplicate checks below run.
            if (e.Key != Key.NumPad9 && e.Key != Key.NumPad8 && e.Key != Key.NumPad7 && e.Key != Key.NumPad6 &&
                e.Key != Key.NumPad5 && e.Key != Key.NumPad4 && e.Key != Key.NumPad3 && e.Key != Key.NumPad2 &&
                e.Key != Key.NumPad1 && e.Key != Key.NumPad0 && e.Key != Key.D0 && e.Key != Key.D9 && e.Key != Key.D8 && e.Key != Key.D7 && e.Key != Key.D6 && e.Key != Key.D5 && e.Key != Key.D4 && e.Key != Key.D3 && e.Key != Key.D2 && e.Key != Key.D1 &&
                e.Key != Key.OemPeriod && e.Key != Key.Oem2 && e.Key != Key.LeftShift && e.Key != Key.Oem7
                && e.Key != Key.Right && e.Key != Key.Left && e.Key != Key.Back && e.Key != Key.Tab)
            {
                e.Handled = true;
                return;
            }
            string MyKey;
            // Example: with the text 5' and Shift+Oem7 pressed, MyKey is a double quote, which the
            // text does not contain, so the key passes and the box can read 5'".
            MyKey = e.Key == Key.Oem7 ? (IsShift == true ? "\"" : "'") : e.Key.ToString();
            if (e.Key == Key.OemPeriod && MyText.Text.Contains('.'))
            {
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Oem7 && MyText.Text.Contains(MyKey))
            {
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Oem2 && MyText.Text.Contains('/'))
            {
                e.Handled = true;
                return;
            }
        }
        /// <summary>
        /// Set from the FetchDataParam table by MainMenu.RetrieveIDs and kept for the whole
        /// process.
        /// </summary>
        public static int ComboRigID { get; set; }
        public static int ComboJobID { get; set; }
        public static int ClientID { get; set; }
    }
}
