// Stand-in for the TimePicker control of the Xceed WPF toolkit (Extended.Wpf.Toolkit), which the
// NuGet registry here does not serve: a text box holding a time of day, with only the members that
// MainWindow and EntryForm use.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat
    {
        ShortTime,
        LongTime
    }

    public class TimePicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime?), typeof(TimePicker), new PropertyMetadata(null, OnValueChanged));

        private DateTimeFormat format = DateTimeFormat.ShortTime;
        private bool syncing;

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public DateTimeFormat Format
        {
            get
            {
                return format;
            }

            set
            {
                format = value;
                ShowValue();
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimePicker)d).ShowValue();
        }

        /// <summary>
        /// Writes Value into the box in the chosen format; the text it writes is not parsed back.
        /// </summary>
        private void ShowValue()
        {
            if (syncing)
                return;

            string pattern = Format == DateTimeFormat.LongTime ? CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern : CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            syncing = true;
            Text = Value.HasValue ? Value.Value.ToString(pattern) : string.Empty;
            syncing = false;
        }

        /// <summary>
        /// A typed time becomes Value; text that is not a time leaves Value empty.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            if (syncing)
                return;

            DateTime time;
            syncing = true;
            Value = DateTime.TryParse(Text, out time) ? (DateTime?)time : null;
            syncing = false;
        }
    }
}
