using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace ExInspectionSurveyApp.Forms
{
    public partial class AnimatedMessageBox : Window
    {
        public AnimatedMessageBox(string message)
        {
            InitializeComponent();
            MessageTextBlock.Text = message;

            Loaded += AnimatedMessageBox_Loaded;
        }

        private void AnimatedMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Get the storyboard
            Storyboard storyboard = (Storyboard)Resources["FadeInOutStoryboard"];

            // Attach an event handler to the storyboard's Completed event
            storyboard.Completed += FadeInOutStoryboard_Completed;

            // Start the storyboard
            storyboard.Begin(this);
        }

        private void FadeInOutStoryboard_Completed(object sender, EventArgs e)
        {
            // Handle the completion of the animation, e.g., close the form
            Close();
        }

        /// <summary>
        /// The window is not modal. Show returns at once, and the window closes itself when the
        /// 3-second storyboard ends: a 0.5 s fade in, a hold until 2.5 s, then a 0.5 s fade out.
        /// </summary>
        public static void ShowAnimatedMessageBox(string message)
        {
            AnimatedMessageBox animatedMessageBox = new AnimatedMessageBox(message)
            {
                Topmost = true,
                Opacity = 0, // Start with 0 opacity for a fade-in effect
            };

            // Center the form horizontally at the top of the screen
            var screenBounds = SystemParameters.WorkArea;
            // Width is the 400 set in XAML, so on a work area 1920 units wide, Left comes out at
            // 760.
            animatedMessageBox.Left = (screenBounds.Width - animatedMessageBox.Width) / 2;
            animatedMessageBox.Top = 0;

            // Show the form
            animatedMessageBox.Show();
        }
    }
}
