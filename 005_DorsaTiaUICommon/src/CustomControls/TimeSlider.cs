/*
 * A vertical slider for picking a time filter. Dragging a thumb on a canvas moves an internal
 * counter between minus and plus FilterTimeBase.MinMax, with 0 at the centre. After each move,
 * FilterTimeBase turns the counter into a display string and a TimeFilterValues value. The thumb
 * is then repositioned from the counter, and the minus and plus labels are shown according to its
 * sign. Double-clicking resets the counter to 0.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DorsaTia.Logic.ControlsBase;

namespace DorsaTia.UI.Common.CustomControls
{
  [TemplatePart( Name = "PART_Thumb", Type = typeof( Thumb ) )]
  public sealed class TimeSlider : Control, INotifyPropertyChanged
  {
    #region Controls
    private TextBlock m_TextBlockMinus;
    private TextBlock m_TextBlockPlus;
    private Canvas m_Canvas;
    private Thumb m_Thumb;
    #endregion
    #region Fields
    /// <summary>
    /// Thumb position in counter units: -MinMax places the thumb at the top of the canvas, 0 at the
    /// centre and +MinMax at the bottom.
    /// </summary>
    private double m_dMovedCounterValue;

    private readonly FilterTimeBase m_FilterTimeBase;

    private RoutedEventHandler m_EventValueChanged;
    private PropertyChangedEventHandler m_EventPropertyChanged;
    #endregion
    #region Depandency Properties

    /// <summary>
    /// Registered as object with no metadata, so it starts as null; the CLR getter casts it to
    /// string.
    /// </summary>
    public static readonly DependencyProperty CurrentDisplayValueProperty = DependencyProperty.Register( "CurrentDisplayValue", typeof( object ), typeof( TimeSlider ), null );
    /// <summary>
    /// Registered as object with default All (no filter), the type the CLR getter casts to.
    /// </summary>
    public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register( "CurrentValue", typeof( object ), typeof( TimeSlider ), new PropertyMetadata( FilterTimeBase.TimeFilterValues.All, OnCurrentValueChanged ) );
    #endregion
    #region Properties
    public string CurrentDisplayValue
    {
      get { return (string) GetValue( CurrentDisplayValueProperty ); }
      set { SetValue( CurrentDisplayValueProperty, value ); }
    }
    public FilterTimeBase.TimeFilterValues CurrentValue
    {
      get { return (FilterTimeBase.TimeFilterValues) GetValue( CurrentValueProperty ); }
      set { SetValue( CurrentValueProperty, value ); }
    }
    #endregion
    #region CalculateOnMove
    private double CalculateCanvasHeight()
    {
      return m_Canvas.ActualHeight;
    }
    private double CalculateCanvasHalfHeight()
    {
      return CalculateCanvasHeight() / 2;
    }

    #endregion
    #region Construction
    #region Ctor
    public TimeSlider()
    {
      m_FilterTimeBase  = new FilterTimeBase();
    }
    #endregion
    #endregion
    #region Methods
    #region Public
    public void Reset()
    {
      m_dMovedCounterValue = 0;
      // Before the first layout pass there is no height to work against, so only the counter is
      // cleared here; the thumb is placed later by OnSizeChanged.
      if( ActualHeight < 1 )
        return; // not initialized yet
      SetCurrentValue();
      PositionThumb();
    }
    #endregion
    #region Protected
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      m_TextBlockMinus = GetTemplateChild( "PART_TextBlockMinus" ) as TextBlock;
      m_TextBlockPlus = GetTemplateChild( "PART_TextBlockPlus" ) as TextBlock;
      m_Canvas = GetTemplateChild( "PART_Canvas" ) as Canvas;
      m_Thumb = GetTemplateChild( "PART_Thumb" ) as Thumb;         

      if( m_Thumb != null )
      {
        m_Thumb.DragDelta += ThumbOnDragDelta;
        m_Thumb.MouseDoubleClick += ResetOnMouseDoubleClick;
      }

      // The thumb is placed from OnSizeChanged once the control has a height.
      SizeChanged += OnSizeChanged;

      m_dMovedCounterValue = 0;
      // Setting the value back to All raises ValueChanged if the value was something else.
      CurrentValue = FilterTimeBase.TimeFilterValues.All;
    }
    protected override void OnMouseDown( MouseButtonEventArgs e )
    {
      base.OnMouseDown( e );

      // A double click anywhere on the control, not just on the thumb, resets it.
      if( e.ClickCount > 1 )
      {
        Reset();
      }
    }
    #endregion
    #region Private

    private void ResetOnMouseDoubleClick( object sender, MouseButtonEventArgs mouseButtonEventArgs )
    {
      Reset();
    }
    private void OnSizeChanged( object sender, SizeChangedEventArgs sizeChangedEventArgs )
    {
      Size newSize = sizeChangedEventArgs.NewSize;
      // Only height matters, because the thumb moves vertically.
      if( newSize.Height != sizeChangedEventArgs.PreviousSize.Height )
        PositionThumb(); 
    }
    private static void OnCurrentValueChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      TimeSlider slider = (TimeSlider) d;
      // ValueChanged fires only when the boxed old and new values differ; its RoutedEventArgs goes
      // straight to subscribers and is not routed through the tree.
      if( !e.NewValue.Equals( e.OldValue ) && slider.m_EventValueChanged != null )
      {
        slider.m_EventValueChanged( slider, new RoutedEventArgs() );
      }
    }
    private void ThumbOnDragDelta( object sender, DragDeltaEventArgs e )
    {
      double movedY = e.VerticalChange;
      double thumbTop = Canvas.GetTop( m_Thumb );

      // If the step would push the thumb above the top, the counter snaps to -MinMax; past the
      // bottom, it snaps to +MinMax.
      if( thumbTop + movedY < 0 )
      {
        m_dMovedCounterValue = -FilterTimeBase.MinMax;
      }
      else if( thumbTop + movedY + m_Thumb.ActualHeight > CalculateCanvasHeight() )
      {
        m_dMovedCounterValue = FilterTimeBase.MinMax;
      }
      else
      {

        // Pixels map to counter units over the thumb's free travel. Example: a canvas of 200 and a
        // thumb of 20 leave 180 free pixels. Dragging 18 down adds 0.1 of the 2*MinMax range, that
        // is 0.2*MinMax.
        double dPercent = movedY/(CalculateCanvasHeight() - m_Thumb.ActualHeight);
        int nRange = 2*FilterTimeBase.MinMax;
        double dMovedSize = nRange*dPercent;
        m_dMovedCounterValue += dMovedSize;
      }
      SetCurrentValue();
      PositionThumb();
    }

    private void SetCurrentValue()
    {
      CurrentDisplayValue = m_FilterTimeBase.GetCurrentDisplayValue( m_dMovedCounterValue );
      CurrentValue = m_FilterTimeBase.GetCurrentValue( m_dMovedCounterValue );
      
      // Uses the text blocks found in OnApplyTemplate; at a value of exactly 0 both labels are
      // visible.
      m_TextBlockMinus.Visibility = CurrentValue <= 0 ? Visibility.Visible : Visibility.Collapsed;
      m_TextBlockPlus.Visibility = CurrentValue >= 0 ? Visibility.Visible : Visibility.Collapsed;

      // Raised on every recalculation, even when CurrentValue did not change.
      NotifyPropertyChanged( "CurrentValue" ); 
    }
    private void PositionThumb()
    {
      double halfThumbHeight = 0;
      if( m_Thumb != null )
        halfThumbHeight = m_Thumb.ActualHeight / 2;
      // Half the thumb's free travel. With a canvas of 200 and a thumb of 20 this is 90: a counter
      // of 0 puts the top at 90, and +MinMax puts it at 180.
      double nowCanvasHalfHeight = CalculateCanvasHalfHeight() - halfThumbHeight;
      // A canvas no taller than the thumb leaves no travel, so the thumb stays where it is.
      if( nowCanvasHalfHeight <= 0 )
        return;
      
      if( m_Thumb != null )
      {
        Canvas.SetTop( m_Thumb, nowCanvasHalfHeight + ((m_dMovedCounterValue/FilterTimeBase.MinMax)*nowCanvasHalfHeight) );
      }

    }
    #endregion
    #endregion
    #region DataBinding
    public event RoutedEventHandler ValueChanged
    {
      add { m_EventValueChanged = (RoutedEventHandler) Delegate.Combine( m_EventValueChanged, value );}
      remove { m_EventValueChanged = (RoutedEventHandler) Delegate.Remove( m_EventValueChanged, value ); }
    }
    public event PropertyChangedEventHandler PropertyChanged
    {
      add { m_EventPropertyChanged = (PropertyChangedEventHandler) Delegate.Combine( m_EventPropertyChanged, value );}
      remove { m_EventPropertyChanged = (PropertyChangedEventHandler) Delegate.Remove( m_EventPropertyChanged, value ); }
    }
    private void NotifyPropertyChanged( string info )
    {
      if( m_EventPropertyChanged != null )
      {
        m_EventPropertyChanged( this, new PropertyChangedEventArgs( info ) );
      }
    }
    #endregion
  }
}
