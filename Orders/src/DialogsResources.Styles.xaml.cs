/*
 * Fills the dialog and action sheet resource dictionary in code: sizes and positions are added
 * first, then styles whose setters read some of them back via FindStaticResource, so each key must
 * be added before a style looks it up. Colors, gradients and button sizes stay DynamicResource
 * references, resolved later.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
namespace Orders
{
    public partial class DialogsResources : Xamarin.Forms.ResourceDictionary
    {
        private void InitializeComponent()
        {
            Add("DialogsCloseWhenBackgroundIsClicked", false);
            Add("DialogsIconsSize", 24d);
            Add("CustomActionSheetPositioning", LayoutOptions.End);
            Add("CustomActionSheetFontSize", 16d);
            Add("DialogsVerticalPositioning", LayoutOptions.Center);
            Add("DialogsIsSeparatorVisible", true);
            Add("DialogsTitleFontSize", 15d);
            Add("DialogsBodyFontSize", 16d);
            Add("NotificationsVerticalPositioning", LayoutOptions.Start);
            Add("NotificationsFontSize", 12d);
            Add("NotificationsIconSize", 34d);
            Add("NotificationsPadding", new Thickness(20d));
            Add("NotificationsTitleFontSize", 14d);

            var actionSheetStyle = new Style(typeof(VisualElement));
            actionSheetStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("CustomActionSheetBackgroundColor") });
            actionSheetStyle.Setters.Add(new Setter { Property = UXDivers.Grial.Effects.BackgroundGradientProperty, Value = new DynamicResource("CustomActionSheetGradient") });
            Add("CustomActionSheetStyle", actionSheetStyle);

            var listViewStyle = new Style(typeof(ListView));
            listViewStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            listViewStyle.Setters.Add(new Setter { Property = ListView.SeparatorVisibilityProperty, Value = SeparatorVisibility.None });
            listViewStyle.Setters.Add(new Setter { Property = ListView.RowHeightProperty, Value = 55 });
            Add("CustomActionSheetListViewStyle", listViewStyle);

            var titleStyle = new Style(typeof(Label));
            titleStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("CustomActionSheetTextColor") });
            titleStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            titleStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindStaticResource("CustomActionSheetFontSize") });
            titleStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation });
            titleStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = FindStaticResource("AppBoldFontFamily") });
            titleStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            Add("CustomActionSheetTitleStyle", titleStyle);

            var labelStyle = new Style(typeof(Label)) { BasedOn = (Style)FindStaticResource("LabelBoldStyle") };
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("CustomActionSheetTextColor") });
            labelStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindStaticResource("CustomActionSheetFontSize") });
            labelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            labelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });
            labelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            labelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation });
            Add("CustomActionSheetLabelStyle", labelStyle);

            var iconStyle = new Style(typeof(Label)) { BasedOn = (Style)FindStaticResource("FontIcon") };
            iconStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindStaticResource("CustomActionSheetFontSize") });
            iconStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("CustomActionSheetTextColor") });
            Add("CustomActionSheetIconStyle", iconStyle);

            var primaryActionButtonStyle = CreateDialogButtonStyle("PrimaryActionButtonStyle");
            primaryActionButtonStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new DynamicResource("DialogsButtonMargin") });
            Add("DialogPrimaryActionButtonStyle", primaryActionButtonStyle);
            Add("DialogSecondaryActionButtonStyle", CreateDialogButtonStyle("SecondaryActionButtonStyle"));
            Add("DialogSaveButtonStyle", CreateDialogButtonStyle("SaveButtonStyle"));
            Add("DialogDeleteButtonStyle", CreateDialogButtonStyle("DeleteButtonStyle"));
            Add("DialogOutlineInverseButtonStyle", CreateDialogButtonStyle("OutlineInverseButtonStyle"));
            Add("DialogOutlineButtonStyle", CreateDialogButtonStyle("OutlineButtonStyle"));
            Add("DialogPrimaryActionOutlineButtonStyle", CreateDialogButtonStyle("PrimaryActionOutlineButtonStyle"));
            Add("DialogSecondaryActionOutlineButtonStyle", CreateDialogButtonStyle("SecondaryActionOutlineButtonStyle"));
            Add("DialogSaveOutlineButtonStyle", CreateDialogButtonStyle("SaveOutlineButtonStyle"));
            Add("DialogDeleteOutlineButtonStyle", CreateDialogButtonStyle("DeleteOutlineButtonStyle"));
        }

        private Style CreateDialogButtonStyle(string basedOnKey)
        {
            var style = new Style(typeof(Button)) { BasedOn = (Style)FindStaticResource(basedOnKey) };
            style.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new DynamicResource("DialogsButtonHeightRequest") });
            style.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = new DynamicResource("DialogsButtonCornerRadius") });
            style.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new DynamicResource("DialogsButtonWidthRequest") });
            return style;
        }

        /// <summary>
        /// Checks this dictionary first, then the application's resources; a missing key throws
        /// rather than returning null, so a wrong key fails inside InitializeComponent.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (TryGetValue(key, out value))
                return value;
            var application = Application.Current;
            if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out value))
                return value;
            throw new InvalidOperationException("StaticResource not found for key " + key);
        }
    }
}
