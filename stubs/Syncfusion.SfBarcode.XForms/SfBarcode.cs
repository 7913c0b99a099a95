// Stand-in for Syncfusion's SfBarcode (Syncfusion.SfBarcode.XForms): a view holding the text to
// encode and its symbology settings. No renderer draws it here.
using Xamarin.Forms;

namespace Syncfusion.SfBarcode.XForms
{
    /// <summary>
    /// Only QRCode exists in this stub, whereas Syncfusion's BarcodeSymbolType also lists other
    /// symbologies such as Code39, Code128 and DataMatrix.
    /// </summary>
    public enum BarcodeSymbolType
    {
        QRCode
    }

    public abstract class SymbologySettings : BindableObject
    {
    }

    public class QRBarcodeSettings : SymbologySettings
    {
        public static readonly BindableProperty XDimensionProperty =
            BindableProperty.Create(nameof(XDimension), typeof(float), typeof(QRBarcodeSettings), 1f);

        public float XDimension
        {
            get => (float)GetValue(XDimensionProperty);
            set => SetValue(XDimensionProperty, value);
        }
    }

    public class SfBarcode : View
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfBarcode), null);

        public static readonly BindableProperty SymbologyProperty =
            BindableProperty.Create(nameof(Symbology), typeof(BarcodeSymbolType), typeof(SfBarcode), BarcodeSymbolType.QRCode);

        public static readonly BindableProperty ShowTextProperty =
            BindableProperty.Create(nameof(ShowText), typeof(bool), typeof(SfBarcode), true);

        public static readonly BindableProperty SymbologySettingsProperty =
            BindableProperty.Create(nameof(SymbologySettings), typeof(SymbologySettings), typeof(SfBarcode), null);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public BarcodeSymbolType Symbology
        {
            get => (BarcodeSymbolType)GetValue(SymbologyProperty);
            set => SetValue(SymbologyProperty, value);
        }

        public bool ShowText
        {
            get => (bool)GetValue(ShowTextProperty);
            set => SetValue(ShowTextProperty, value);
        }

        public SymbologySettings SymbologySettings
        {
            get => (SymbologySettings)GetValue(SymbologySettingsProperty);
            set => SetValue(SymbologySettingsProperty, value);
        }
    }
}
