/*
 * Shows the application's own modal message window with a title, a body text and an icon loaded
 * from the Images folder of the ExInspectionSurvey assembly.
 */
using ExInspectionSurveyApp.Forms;
using System;

namespace ExInspectionSurveyApp.Classes
{
    internal static class MyMessage
    {
        public static void Show(string Title, string Body, string Image)
        {
            MyMessageBox m = new MyMessageBox();
            m.TitleText.Text = Title;
            m.Message.Text = Body;

            // Image is a bare file name, so "Error" resolves to
            // /ExInspectionSurvey;component/Images/Error.png.
            m.MyImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/ExInspectionSurvey;component/Images/" + Image + ".png", UriKind.Relative));
            m.ShowDialog();
        }
    }
}
