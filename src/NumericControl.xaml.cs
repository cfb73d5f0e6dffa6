/*
 * A numeric up/down input where the up and down buttons, the mouse wheel and typed text all change
 * Value, and every assignment raises PropertyChanged for "Value". Button and wheel steps move by
 * Increment and stop at MaxValue or MinValue. Typed characters are filtered as they arrive, and
 * the text is parsed when the box loses focus. Text that fails to parse puts DefaultValue in its
 * place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace Garnonex
{
	/// <summary>
	/// Interaction logic for NumericControl.xaml
	/// </summary>
	public partial class NumericControl : UserControl, INotifyPropertyChanged
	{
		public NumericControl()
		{
			InitializeComponent();



		}

        /// <summary>
        /// Used as the fallback when the text cannot be parsed, and as the text shown on load.
        /// </summary>
        public double DefaultValue { get; set; }

        private double numericValue = 8.0;
        public double Value
        {
            get { return numericValue; }
            // The setter does no range check, so each caller clamps before assigning; it notifies
            // even when the value is unchanged.
            set { 
                numericValue = value;
                NotifyPropertyChanged("Value");
                
            }
        }

        public double Increment { get; set; }

        public double MaxValue { get; set; }

        public double MinValue { get; set; }

        //Value button Up event-----------------------
        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // For example, Value 9, Increment 2 and MaxValue 10 give temp 11, which is over the
            // limit, so Value becomes 10.
            double temp = Value + Increment;
            if (temp <= MaxValue)
            {
                Value = temp;
            }
            else
            {
                Value = MaxValue;
            }

        }

        //Value button Down event-----------------------
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            // For example, Value 1, Increment 2 and MinValue 0 give temp -1, so Value becomes 0.
            double temp = Value - Increment;
            if (temp >= MinValue)
            {
                Value = temp;
            }
            else
            {
                Value = MinValue;
            }

        }

        //mouse scroll event-----------------------
        private void numberWheelchange(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {

            // Scrolling only steps the value while the text box's selection is active.
            if (ValueText.IsSelectionActive && ValueText.Text != null )
            {

                // The buttons' handlers step in the wheel's direction and keep to the limits.
                if (e.Delta > 0) UpButton_Click(sender, e); else DownButton_Click(sender, e);


            }


        }

       
    
        //Value Text lost focus event-----------------------
        private void ValueText_LostFocus(object sender, RoutedEventArgs e)
        {
            
            try
            {
                // Empty text, a lone "-" or "1.2.3" all pass the input filter but make Parse
                // throw, which resets Value to DefaultValue.
                Value = double.Parse(ValueText.Text);

                double temp = Value;

                if (temp <= MaxValue)
                {
                    if (temp >= MinValue)
                    {
                        Value = temp;
                    }
                    else
                    {
                        Value = MinValue;

                    }

                }
                else
                {
                    Value = MaxValue;
                }


            }
            catch (Exception)
            {
                Value = DefaultValue;
            }

        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        //Value Text lost keyboard focus event-----------------------
        private void ValueText_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // Unlike the LostFocus handler, this one assigns the parsed number without
                // clamping it to the limits.
                Value = double.Parse(ValueText.Text);

            }
            catch (Exception)
            {
                Value = DefaultValue;
            }
        }

        //module load event----------------------
        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {

             // Only the text changes here; Value keeps its current value until the text is parsed.
             ValueText.Text = DefaultValue.ToString();
        }

        private void ValueText_MouseDown(object sender, MouseButtonEventArgs e)
        {
       
            MessageBox.Show(Value.ToString());
        }

        private void ValueGrid_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9.-]+"); //regex that matches disallowed text
            // Marking the input handled blocks any text containing characters other than digits,
            // '.' or '-'.
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
