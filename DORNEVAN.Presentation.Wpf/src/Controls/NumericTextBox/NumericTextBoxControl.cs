using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DORNEVAN.Presentation.Wpf.Controls.NumericTextBox;

/// <summary>
/// A text box for a whole number from 0 up: it takes digits only, and Value follows the text (and
/// the text Value).
/// </summary>
public class NumericTextBoxControl : TextBox
{
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
        nameof(Value), typeof(int), typeof(NumericTextBoxControl),
        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, e) => ((NumericTextBoxControl)d).ShowValue()));

    public NumericTextBoxControl()
    {
        Text = "0";
        DataObject.AddPastingHandler(this, (_, e) =>
        {
            if (e.DataObject.GetData(typeof(string)) is not string text || !IsDigits(text))
                e.CancelCommand();
        });
    }

    public int Value
    {
        get => (int)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    protected override void OnPreviewTextInput(TextCompositionEventArgs e)
    {
        e.Handled = !IsDigits(e.Text);
        base.OnPreviewTextInput(e);
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        if (int.TryParse(Text, NumberStyles.None, CultureInfo.InvariantCulture, out var value) && value != Value)
            Value = value;
    }

    private void ShowValue()
    {
        var text = Value.ToString(CultureInfo.InvariantCulture);
        if (Text != text)
            Text = text;
    }

    private static bool IsDigits(string text) => text.Length > 0 && text.All(char.IsAsciiDigit);
}
