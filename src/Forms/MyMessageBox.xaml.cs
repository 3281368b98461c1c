using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Security.Cryptography.X509Certificates;

namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for MyMessageBox.xaml
    /// </summary>
    public partial class MyMessageBox : Window
    {
        /// <summary>
        /// Shared by every instance. Set it to 1 before creating the box to show the confirm button
        /// and relabel Ok as Cancel. Any other value gives a plain notice.
        /// </summary>
        public static int Checker; //checks if there is confirmation button or not. By default 
        /// <summary>
        /// Set to 1 only by the confirm button, and nothing in this class resets it, so callers
        /// read it after the box closes.
        /// </summary>
        public static int Confirmation;
        public MyMessageBox()
        {
            InitializeComponent();
            if(Checker == 1)
            {
                BtnConfirm.Visibility = Visibility.Visible;
                BtnOk.Content = "Cancel";
            }


        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Ensure the Storyboard completed event is hooked before starting the timer
            var myStoryboard = this.FindName("MyStoryBoardBegin") as BeginStoryboard;
            if (myStoryboard != null)
            {
                // The fade-out is started only from this completion hook, so a notice closes
                // itself only once the opening storyboard has finished.
                myStoryboard.Storyboard.Completed += Storyboard_Completed;
            }

        }
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Reverse the storyboard after a delay
            DispatcherTimer timer = new DispatcherTimer();
            // While Checker is 1 the tick does nothing and the timer keeps running until the box
            // closes, so a confirmation box closes only through its buttons.
            timer.Tick += (s, args) =>
            {
                if(Checker != 1)
                { 
                ReverseAnimation();
                timer.Stop();
                }
            };
            timer.Interval = TimeSpan.FromSeconds(1); // Delay before reversing animation
            timer.Start();
            Closed += (s, args) => timer.Stop();
        }

        private void ReverseAnimation()
        {
            var reverseStoryboard = new Storyboard();

            // Reverse the double animation for opacity
            var reverseOpacityAnimation = new DoubleAnimation
            {
                To = 0, // Target opacity
                Duration = TimeSpan.FromSeconds(0.5) // Duration of reverse animation
            };

            // Reverse the double animation for Top property of the window
            var reverseTopAnimation = new DoubleAnimation
            {
                To = -100, // Start position off-screen
                Duration = TimeSpan.FromSeconds(0.5) // Duration of reverse animation
            };

            // Set the target and property for each animation
            Storyboard.SetTarget(reverseOpacityAnimation, this);
            Storyboard.SetTarget(reverseTopAnimation, this);
            Storyboard.SetTargetProperty(reverseOpacityAnimation, new PropertyPath(Window.OpacityProperty));
            // Top goes to -100, which slides the window above the screen while it fades, both over
            // 0.5 s.
            Storyboard.SetTargetProperty(reverseTopAnimation, new PropertyPath(Window.TopProperty));

            // Add animations to the storyboard
            reverseStoryboard.Children.Add(reverseOpacityAnimation); // Add opacity reverse animation
            reverseStoryboard.Children.Add(reverseTopAnimation); // Add top reverse animation

            // Close the window after reverse animation completes
            reverseStoryboard.Completed += (s, args) =>
            {
                Close();
            };

            // Start the reverse storyboard
            reverseStoryboard.Begin();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            Confirmation = 1;
            Close();
        }
    }
}
