// Stand-in for UXDivers.Grial's attached properties: Effects (corner radius, gradient background,
// iOS safe area, shadow), EditorProperties and PickerProperties. They are drawing hints for
// Grial's platform renderers; here they hold their values for whoever reads them.
using System;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    [Flags]
    public enum IOSSafeArea
    {
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
        All = Top | Bottom | Left | Right,
        SafeArea = All
    }

    public enum BorderStyle
    {
        Rectangle,
        None
    }

    /// <summary>
    /// Setting any of these in this stub only stores the value and attaches no platform effect, so
    /// views get no rounded corners, shadow, gradient or safe-area padding. Grial's Effects do
    /// apply them on screen.
    /// </summary>
    public static class Effects
    {
        public static readonly BindableProperty ApplyIOSSafeAreaAsPaddingProperty = BindableProperty.CreateAttached("ApplyIOSSafeAreaAsPadding", typeof(IOSSafeArea), typeof(Effects), default(IOSSafeArea));
        public static readonly BindableProperty IOSSafeAreaBottomSizeProperty = BindableProperty.CreateAttached("IOSSafeAreaBottomSize", typeof(double), typeof(Effects), 0d);
        public static readonly BindableProperty BackgroundGradientProperty = BindableProperty.CreateAttached("BackgroundGradient", typeof(LinearGradient), typeof(Effects), null);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.CreateAttached("CornerRadius", typeof(double), typeof(Effects), 0d);
        public static readonly BindableProperty ShadowProperty = BindableProperty.CreateAttached("Shadow", typeof(bool), typeof(Effects), false);
        public static readonly BindableProperty ShadowOpacityProperty = BindableProperty.CreateAttached("ShadowOpacity", typeof(double), typeof(Effects), 0d);
        public static readonly BindableProperty ShadowSizeProperty = BindableProperty.CreateAttached("ShadowSize", typeof(double), typeof(Effects), 0d);

        public static IOSSafeArea GetApplyIOSSafeAreaAsPadding(BindableObject view) => (IOSSafeArea)view.GetValue(ApplyIOSSafeAreaAsPaddingProperty);

        public static void SetApplyIOSSafeAreaAsPadding(BindableObject view, IOSSafeArea value) => view.SetValue(ApplyIOSSafeAreaAsPaddingProperty, value);

        public static double GetIOSSafeAreaBottomSize(BindableObject view) => (double)view.GetValue(IOSSafeAreaBottomSizeProperty);

        public static void SetIOSSafeAreaBottomSize(BindableObject view, double value) => view.SetValue(IOSSafeAreaBottomSizeProperty, value);

        public static LinearGradient GetBackgroundGradient(BindableObject view) => (LinearGradient)view.GetValue(BackgroundGradientProperty);

        public static void SetBackgroundGradient(BindableObject view, LinearGradient value) => view.SetValue(BackgroundGradientProperty, value);

        public static double GetCornerRadius(BindableObject view) => (double)view.GetValue(CornerRadiusProperty);

        public static void SetCornerRadius(BindableObject view, double value) => view.SetValue(CornerRadiusProperty, value);

        public static bool GetShadow(BindableObject view) => (bool)view.GetValue(ShadowProperty);

        public static void SetShadow(BindableObject view, bool value) => view.SetValue(ShadowProperty, value);

        public static double GetShadowOpacity(BindableObject view) => (double)view.GetValue(ShadowOpacityProperty);

        public static void SetShadowOpacity(BindableObject view, double value) => view.SetValue(ShadowOpacityProperty, value);

        public static double GetShadowSize(BindableObject view) => (double)view.GetValue(ShadowSizeProperty);

        public static void SetShadowSize(BindableObject view, double value) => view.SetValue(ShadowSizeProperty, value);
    }

    /// <summary>
    /// In this stub these values are only stored, whereas Grial applies them to the editor's
    /// border, padding and placeholder.
    /// </summary>
    public static class EditorProperties
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.CreateAttached("BorderColor", typeof(Color), typeof(EditorProperties), Color.Default);
        public static readonly BindableProperty BorderCornerRadiusProperty = BindableProperty.CreateAttached("BorderCornerRadius", typeof(double), typeof(EditorProperties), 0d);
        public static readonly BindableProperty HorizontalPaddingProperty = BindableProperty.CreateAttached("HorizontalPadding", typeof(double), typeof(EditorProperties), 0d);
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.CreateAttached("PlaceholderColor", typeof(Color), typeof(EditorProperties), Color.Default);

        public static Color GetBorderColor(BindableObject view) => (Color)view.GetValue(BorderColorProperty);

        public static void SetBorderColor(BindableObject view, Color value) => view.SetValue(BorderColorProperty, value);

        public static double GetBorderCornerRadius(BindableObject view) => (double)view.GetValue(BorderCornerRadiusProperty);

        public static void SetBorderCornerRadius(BindableObject view, double value) => view.SetValue(BorderCornerRadiusProperty, value);

        public static double GetHorizontalPadding(BindableObject view) => (double)view.GetValue(HorizontalPaddingProperty);

        public static void SetHorizontalPadding(BindableObject view, double value) => view.SetValue(HorizontalPaddingProperty, value);

        public static Color GetPlaceholderColor(BindableObject view) => (Color)view.GetValue(PlaceholderColorProperty);

        public static void SetPlaceholderColor(BindableObject view, Color value) => view.SetValue(PlaceholderColorProperty, value);
    }

    /// <summary>
    /// In this stub these values are only stored, whereas Grial applies them to the picker's
    /// border, text alignment and placeholder.
    /// </summary>
    public static class PickerProperties
    {
        public static readonly BindableProperty BorderStyleProperty = BindableProperty.CreateAttached("BorderStyle", typeof(BorderStyle), typeof(PickerProperties), BorderStyle.Rectangle);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.CreateAttached("HorizontalTextAlignment", typeof(TextAlignment), typeof(PickerProperties), TextAlignment.Start);
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.CreateAttached("PlaceholderColor", typeof(Color), typeof(PickerProperties), Color.Default);

        public static BorderStyle GetBorderStyle(BindableObject view) => (BorderStyle)view.GetValue(BorderStyleProperty);

        public static void SetBorderStyle(BindableObject view, BorderStyle value) => view.SetValue(BorderStyleProperty, value);

        public static TextAlignment GetHorizontalTextAlignment(BindableObject view) => (TextAlignment)view.GetValue(HorizontalTextAlignmentProperty);

        public static void SetHorizontalTextAlignment(BindableObject view, TextAlignment value) => view.SetValue(HorizontalTextAlignmentProperty, value);

        public static Color GetPlaceholderColor(BindableObject view) => (Color)view.GetValue(PlaceholderColorProperty);

        public static void SetPlaceholderColor(BindableObject view, Color value) => view.SetValue(PlaceholderColorProperty, value);
    }
}
