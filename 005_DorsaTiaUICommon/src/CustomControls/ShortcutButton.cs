/*
 * A button that plays a short scale animation around its centre to show a shortcut being pressed.
 * Press grows the button over 250 ms and auto-reverses back. Down grows it over 50 ms and leaves
 * it enlarged. Release shrinks it from the enlarged size back to normal over 100 ms. All three
 * build a fresh storyboard through one helper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DorsaTia.UI.Common.CustomControls
{
  public class ShortcutButton : Button
  {
    #region Construction
    public ShortcutButton()
    {
    }
    #endregion

    #region Helpers
    /// <summary>
    /// duration is in milliseconds and applies to each direction; with autoReverse the whole cycle
    /// takes twice as long.
    /// </summary>
    protected void AnimateShortcutPress( bool pressing, bool autoReverse, int duration = 250 )
    {
      Storyboard storyboard = new Storyboard();
      storyboard.AutoReverse = autoReverse;
      ScaleTransform scale = new ScaleTransform( 1, 1 );
      RenderTransformOrigin = new Point( 0.5, 0.5 );
      // Each call replaces the render transform with a fresh group holding the scale, dropping any
      // transform set elsewhere on this button.
      RenderTransform = new TransformGroup { Children = { scale } };

      DoubleAnimation growXAnimation = new DoubleAnimation();
      growXAnimation.Name = "scale";
      growXAnimation.Duration         = new TimeSpan( 0, 0, 0, 0, duration );
      // Because the scale object is new on every call, releasing starts from the fixed From value
      // of 1.05 rather than from whatever size was showing.
      growXAnimation.From             = pressing ? 1 : 1.05;
      growXAnimation.To               = pressing ? 1.05 : 1;
      // The first 80 percent of the time speeds up and the last 20 percent slows down.
      growXAnimation.AccelerationRatio= .8;
      growXAnimation.DecelerationRatio= .2;
      Storyboard.SetTarget( growXAnimation, this );
      // The property path indexes Children[0] of the group set above.
      Storyboard.SetTargetProperty( growXAnimation, new PropertyPath( "RenderTransform.Children[0].ScaleX" ) );
      storyboard.Children.Add( growXAnimation );

      DoubleAnimation growYAnimation = new DoubleAnimation();
      growYAnimation.Name = "scale";
      growYAnimation.Duration         = new TimeSpan( 0, 0, 0, 0, duration );
      // Y grows more than X, 17.5 percent against 5 percent, so the button stretches taller than
      // it widens.
      growYAnimation.From             = pressing ? 1 : 1.175;
      growYAnimation.To               = pressing ? 1.175 : 1;
      growYAnimation.AccelerationRatio= .8;
      growYAnimation.DecelerationRatio= .2;
      Storyboard.SetTarget( growYAnimation, this );
      Storyboard.SetTargetProperty( growYAnimation, new PropertyPath( "RenderTransform.Children[0].ScaleY" ) );
      storyboard.Children.Add( growYAnimation );

      BeginStoryboard( storyboard );
    }
    #endregion
    #region Methods
    public void Press()
    {
      AnimateShortcutPress( true, true, 250 );
    }
    public void Down()
    {
      AnimateShortcutPress( true, false, 50 );
    }
    public void Release()
    {
      AnimateShortcutPress( false, false, 100 );
    }
    #endregion
  }
}
