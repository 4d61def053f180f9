/*
 * Starts a one-shot timer when the control loads and, fifteen seconds later, plays the
 * AnimationCompletedStoryboard resource found from AnimationViewGrid. The timer is set up only in
 * the Loaded handler, so the countdown runs from load rather than from construction. The tick
 * handler stops the timer before it looks up the storyboard, so each start produces one tick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace QuaroLix.View
{
    /// <summary>
    /// Interaction logic for AnimationView.xaml
    /// </summary>
    public partial class AnimationView : UserControl 
    {

        DispatcherTimer animationCompletedTimer = new DispatcherTimer();

        public AnimationView()
        {
            InitializeComponent();
            this.Loaded += AnimationView_Loaded;
        }

        private void AnimationView_Loaded(object sender, RoutedEventArgs e) 
        {
            InitializeAnimationTimer();
        }


        /// <summary>
        /// Initialize animation play timer.
        /// After 15 seconds this timer fires once and completes the animation.
        /// </summary>
        private void InitializeAnimationTimer() 
        {
            animationCompletedTimer.Tick += AnimationCompletedTimer_Tick;
            animationCompletedTimer.Interval = new TimeSpan(0, 0, 0, 15, 0);
            animationCompletedTimer.Start();
        }

        private void AnimationCompletedTimer_Tick(object sender, EventArgs e)
        {
            animationCompletedTimer.Stop();
            Storyboard animationCompletedStoryboard = AnimationViewGrid.TryFindResource("AnimationCompletedStoryboard") as Storyboard;
            // If the resource is missing or is not a Storyboard, the as-cast gives null and
            // nothing plays.
            if (animationCompletedStoryboard != null)
            {
                animationCompletedStoryboard.Begin();
            }
        }
    }
}
