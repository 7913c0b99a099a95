/*
 * Wraps a platform Entry under the CustomFieldBase title and keeps two texts in step: the inner
 * Entry's text and the bindable Text. Typing goes through OnEntryTextChanged, which runs Format.
 * It either rewrites the Entry, which brings a second pass, or passes the result on to Text. A
 * Text set from outside goes through OnTextChanged, which copies it into the Entry while
 * _showingText is raised, so it skips formatting. Each change of Text ends in Validate, which
 * shows or hides the error label.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A titled entry. What the user types is filtered (UseOnlyNumbers, CurrencyMode), fitted to
    /// Mask (each X takes the next letter or digit) and cut to MaxLength before it reaches Text;
    /// a Text set from the binding is shown as given. A non-empty Text that does not match
    /// RegexValidation shows an error line under the entry.
    /// </summary>
    public class CustomEntry : CustomFieldBase
    {
        /// <summary>
        /// The binding is TwoWay so that formatted typing flows back to the view model.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text),
            typeof(string), typeof(CustomEntry), null, BindingMode.TwoWay, propertyChanged: OnTextChanged);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword),
            typeof(bool), typeof(CustomEntry), false);

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard),
            typeof(Keyboard), typeof(CustomEntry), Keyboard.Default);

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor),
            typeof(Color), typeof(CustomEntry), Color.Default);

        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }

        public static readonly BindableProperty MaskProperty = BindableProperty.Create(nameof(Mask),
            typeof(string), typeof(CustomEntry), null);

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        /// <summary>
        /// A new pattern revalidates the current Text at once.
        /// </summary>
        public static readonly BindableProperty RegexValidationProperty = BindableProperty.Create(nameof(RegexValidation),
            typeof(string), typeof(CustomEntry), null, propertyChanged: (b, o, n) => ((CustomEntry)b).Validate());

        public string RegexValidation
        {
            get { return (string)GetValue(RegexValidationProperty); }
            set { SetValue(RegexValidationProperty, value); }
        }

        /// <summary>
        /// int.MaxValue is the default, so without a set value the cut in Format never applies.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength),
            typeof(int), typeof(CustomEntry), int.MaxValue);

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public static readonly BindableProperty CurrencyModeProperty = BindableProperty.Create(nameof(CurrencyMode),
            typeof(bool), typeof(CustomEntry), false);

        public bool CurrencyMode
        {
            get { return (bool)GetValue(CurrencyModeProperty); }
            set { SetValue(CurrencyModeProperty, value); }
        }

        public static readonly BindableProperty UseOnlyNumbersProperty = BindableProperty.Create(nameof(UseOnlyNumbers),
            typeof(bool), typeof(CustomEntry), false);

        public bool UseOnlyNumbers
        {
            get { return (bool)GetValue(UseOnlyNumbersProperty); }
            set { SetValue(UseOnlyNumbersProperty, value); }
        }

        private readonly Entry _entry;
        private readonly Label _errorLabel;
        /// <summary>
        /// This flag is true only while OnTextChanged writes a bound value into _entry. The
        /// TextChanged that write raises is then ignored instead of being reformatted and sent back
        /// to Text.
        /// </summary>
        private bool _showingText;

        public CustomEntry()
        {
            _entry = new Entry();
            // Each binding uses this control as its source, so the outer properties drive the
            // inner Entry.
            _entry.SetBinding(Entry.IsPasswordProperty, new Binding(nameof(IsPassword), source: this));
            _entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(Keyboard), source: this));
            _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            _entry.SetBinding(Entry.PlaceholderColorProperty, new Binding(nameof(PlaceholderColor), source: this));
            _entry.TextChanged += OnEntryTextChanged;
            // The Entry is added before the error label, so the label sits under it.
            SetField(_entry);

            _errorLabel = new Label { Text = "Please check this field", FontSize = 12, IsVisible = false };
            _errorLabel.SetDynamicResource(Label.TextColorProperty, "ErrorColor");
            SetField(_errorLabel);
        }

        public void FocusEntry()
        {
            _entry.Focus();
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_showingText)
            {
                return;
            }

            // For example, with UseOnlyNumbers set, typing "12a" formats to "12". That differs, so
            // "12" is written to the Entry. The next pass formats "12" to itself and stores it in
            // Text.
            var formatted = Format(e.NewTextValue);
            if (formatted != e.NewTextValue)
            {
                // Runs this handler again with the formatted text, which formats to itself.
                _entry.Text = formatted;
                return;
            }

            Text = formatted;
        }

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customEntry = (CustomEntry)bindable;
            // In the typing path _entry already holds the value, so the comparison skips a second
            // write.
            if (customEntry._entry.Text != (string)newValue)
            {
                customEntry._showingText = true;
                customEntry._entry.Text = (string)newValue;
                customEntry._showingText = false;
            }

            // Validation runs for both paths, because typing also ends here through the Text
            // setter.
            customEntry.Validate();
        }

        private string Format(string text)
        {
            // Null or empty text is returned as it is, so clearing the entry clears Text.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // The steps run in a fixed order: digit filter, currency, mask, then the MaxLength
            // cut. The cut therefore applies to the final shown text, including "$" and mask
            // separators.
            if (UseOnlyNumbers)
            {
                text = new string(text.Where(char.IsDigit).ToArray());
            }

            if (CurrencyMode)
            {
                text = FormatCurrency(text);
            }

            if (!string.IsNullOrEmpty(Mask))
            {
                text = ApplyMask(text, Mask);
            }

            return text.Length > MaxLength ? text.Substring(0, MaxLength) : text;
        }

        /// <summary>
        /// Digits with at most one point and two decimals, after a "$"; "12.5" gives "$12.5".
        /// </summary>
        private static string FormatCurrency(string text)
        {
            var number = new StringBuilder();
            // A value of -1 means no point has been seen yet. After a point, the variable counts
            // decimals from 0 to 2. Later digits and any second point are dropped: "1.2.345" gives
            // "$1.23".
            var decimals = -1;
            foreach (var c in text)
            {
                if (char.IsDigit(c) && decimals < 2)
                {
                    number.Append(c);
                    if (decimals >= 0)
                    {
                        decimals++;
                    }
                }
                else if (c == '.' && decimals < 0)
                {
                    number.Append(c);
                    decimals = 0;
                }
            }

            // Text with no digits or point gives "" rather than a lone "$". The "$" it adds is
            // skipped on the next pass, so the result formats to itself.
            return number.Length == 0 ? string.Empty : "$" + number;
        }

        /// <summary>
        /// Fills each X of the mask with the next letter or digit of the text and keeps the mask's
        /// other characters between them: "5550100199" on "XXX XXX-XXXX" gives "555 010-0199".
        /// </summary>
        private static string ApplyMask(string text, string mask)
        {
            // Characters that are not letters or digits are dropped first. This way the mask's own
            // separators, already in the shown text, do not take X slots on the next pass.
            var chars = text.Where(char.IsLetterOrDigit).ToList();
            var result = new StringBuilder();
            var next = 0;
            foreach (var m in mask)
            {
                // The loop stops at the first mask character reached after the input runs out, so
                // "5550" gives "555 0" and "555" gives "555" with no trailing separator. Input
                // beyond the mask's X slots is dropped.
                if (next == chars.Count)
                {
                    break;
                }

                result.Append(m == 'X' ? chars[next++] : m);
            }

            return result.ToString();
        }

        private void Validate()
        {
            // Empty Text or an empty pattern never shows the error. Regex.IsMatch searches
            // anywhere in the text, so a pattern without ^ and $ passes when any part of the text
            // matches.
            _errorLabel.IsVisible = !string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(RegexValidation)
                && !Regex.IsMatch(Text, RegexValidation);
        }
    }
}
