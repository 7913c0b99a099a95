/*
 * Registers the light theme's colors, sizes, gradients and styles in code.
 */
using System.Collections.Generic;
using UXDivers.Grial;
using Xamarin.Forms;
using grial = UXDivers.Grial;

namespace Orders
{

    public partial class LightTheme : ResourceDictionary
    {
        /// <summary>
        /// Keys read through this[...] must be added before they are read, or the lookup fails.
        /// </summary>
        private void InitializeComponent()
        {
            #region Global

            Add("BaseButtonHeight", 45d);
            Add("BaseButtonCornerRadius", 12);
            Add("BaseButtonBorderWith", 0d);
            Add("UpSellCardCornerRadius", 12d);
            Add("BaseButtonBorderColor", Color.Transparent);

            Add("AccentColor", new Color(0.5372549295425415d, 0.0313725508749485d, 0.05882352963089943d, 1d));

            Add("BaseTextColor", new Color(0.20000000298023224d, 0.20000000298023224d, 0.20000000298023224d, 1d));
            Add("ListViewSelectedItemBackgroundColor", new Color(0d, 0d, 0d, 0.06666667014360428d));
            Add("SplashBackgroundColor", new Color(1d, 1d, 1d, 1d));
            Add("BrandBlockTextColor", new Color(1d, 1d, 1d, 1d));
            Add("BrandBlockBackgroundColor", Color.Transparent);
            Add("UserConfigurationBarComplementColor", new Color(0.9803921580314636d, 0.8078431487083435d, 0.01568627543747425d, 1d));
            Add("UserConfigurationBarComplementTextColor", new Color(0d, 0d, 0d, 1d));
            Add("SecondaryColor", new Color(0.9803921580314636d, 0.8078431487083435d, 0.01568627543747425d, 1d));
            Add("TertiaryColor", new Color(0d, 0d, 0d, 1d));
            Add("NavigationBarStartBackgroundColor", new Color(1d, 1d, 1d, 1d));
            Add("NavigationBarEndBackgroundColor", new Color(1d, 1d, 1d, 1d));
            Add("NavigationBarTextColor", new Color(0.0117647061124444d, 0.0117647061124444d, 0.0117647061124444d, 1d));
            Add("MainMenuOverlayBackgroundColor", new Color(0.9450980424880981d, 0.9529411792755127d, 0.9607843160629272d, 0.13333334028720856d));
            Add("SecondaryPageBackgroundColor", new Color(1d, 1d, 1d, 1d));
            Add("SecondaryPageTextColor", new Color(0.4000000059604645d, 0.4000000059604645d, 0.4000000059604645d, 1d));
            Add("DataGridHeaderRowBackgroundColor", new Color(0.9647058844566345d, 0.9686274528503418d, 0.9764705896377563d, 1d));
            Add("DataGridHeaderTextColor", new Color(0.3294117748737335d, 0.43529412150382996d, 0.47843137383461d, 1d));
            Add("DataGridBackgroundColor", Color.White);
            Add("DataGridCellTextColor", new Color(0.3294117748737335d, 0.43529412150382996d, 0.47843137383461d, 1d));

            Add("DialogsCornerRadius", 13d);
            Add("DialogsButtonCornerRadius", 16);
            Add("DialogsButtonWidthRequest", 126d);
            Add("DialogsButtonHeightRequest", 32d);
            Add("DialogsButtonMargin", new Thickness(5d, 0d));
            Add("DialogsShimBackgroundColor", new Color(0d, 0d, 0d, 0.800000011920929d));
            Add("CustomActionSheetShimBackgroundColor", new Color(0d, 0d, 0d, 0.800000011920929d));
            Add("CustomActionSheetBackgroundColor", new Color(0.9450980424880981d, 0.9529411792755127d, 0.9607843160629272d, 1d));
            Add("CustomActionSheetTextColor", new Color(0.4000000059604645d, 0.4000000059604645d, 0.4000000059604645d, 1d));

            Add("TagItemMargin", new Thickness(4d, 2d));
            Add("TagItemPadding", new Thickness(10d, 0d));
            Add("TagItemCornerRadius", 13d);
            Add("TagItemFontSize", 12d);
            Add("TagItemIconSize", 12d);
            Add("TagItemImageSize", 16d);
            Add("TagItemBackgroundColor", new Color(0.30980393290519714d, 0.16078431904315948d, 0.7372549176216125d, 1d));
            Add("TagItemTextColor", Color.White);

            Add("CircleActionButtonFlatBackgroundColor", new Color(0.30980393290519714d, 0.16078431904315948d, 0.7372549176216125d, 1d));
            Add("CircleActionButtonFlatBorderColor", new Color(0.3921568691730499d, 0.4156862795352936d, 0.7411764860153198d, 1d));
            Add("CircleActionButtonFlatIconColor", new Color(1d, 1d, 1d, 1d));
            Add("CircleActionButtonFlatTextColor", new Color(0.4000000059604645d, 0.4000000059604645d, 0.4000000059604645d, 1d));

            Add("InverseTextColor", new Color(1d, 1d, 1d, 1d));
            Add("BrandColor", new Color(0.6784313917160034d, 0.0784313753247261d, 0.34117648005485535d, 1d));
            Add("BrandNameColor", new Color(1d, 1d, 1d, 1d));
            Add("BaseLightTextColor", new Color(0.6078431606292725d, 0.6078431606292725d, 0.6078431606292725d, 1d));
            Add("OverImageTextColor", new Color(1d, 1d, 1d, 1d));
            Add("OverImageHighlightedColor", new OnPlatform<Color>() { Default = (Color)this["AccentColor"] });
            Add("EcommercePromoTextColor", new Color(1d, 1d, 1d, 1d));
            Add("SocialHeaderTextColor", new Color(0.4000000059604645d, 0.4000000059604645d, 0.4000000059604645d, 1d));
            Add("ArticleHeaderBackgroundColor", new Color(0.9450980424880981d, 0.9529411792755127d, 0.9607843160629272d, 1d));
            Add("ListViewItemTextColor", new Color(0.4000000059604645d, 0.4000000059604645d, 0.4000000059604645d, 1d));

            Add("AboutHeaderBackgroundColor", new Color(1d, 1d, 1d, 1d));
            Add("BasePageColor", new Color(1d, 1d, 1d, 1d));
            Add("BaseTabbedPageColor", new Color(0.9803921580314636d, 0.9803921580314636d, 0.9803921580314636d, 1d));
            Add("MainWrapperBackgroundColor", new Color(0.9607843160629272d, 0.9647058844566345d, 0.9725490212440491d, 1d));
            Add("CategoriesListIconColor", new Color(0d, 0d, 0d, 0.3333333432674408d));
            Add("DashboardIconColor", new Color(1d, 1d, 1d, 1d));
            Add("ComplementColor", new Color(0.6078431606292725d, 0.6078431606292725d, 0.6078431606292725d, 1d));

            Add("TranslucidBlack", new Color(0d, 0d, 0d, 0.3333333432674408d));
            Add("TranslucidWhite", new Color(1d, 1d, 1d, 0.06666667014360428d));
            Add("OkColor", new Color(0.06666667014360428d, 0.5176470875740051d, 0.3450980484485626d, 1d));
            Add("ErrorColor", Color.Red);
            Add("WarningColor", new Color(0.8470588326454163d, 0.7647058963775635d, 0.027450980618596077d, 1d));
            Add("NotificationColor", new Color(0.6078431606292725d, 0.6078431606292725d, 0.6078431606292725d, 1d));
            Add("DisabledColor", new Color(0.7333333492279053d, 0.7333333492279053d, 0.7333333492279053d, 1d));
            Add("DeliveryColor", new Color(0.20000000298023224d, 0.20000000298023224d, 0.20000000298023224d, 1d));
            Add("PickupColor", new Color(0.20000000298023224d, 0.20000000298023224d, 0.20000000298023224d, 1d));

            Add("PrimaryActionButtonStartColor", new Color(0d, 0d, 0d, 1d));
            Add("PrimaryActionButtonEndColor", new Color(0d, 0d, 0d, 1d));
            Add("SaveButtonColor", new Color(0.13333334028720856d, 0.7529411911964417d, 0.3921568691730499d, 1d));
            Add("DeleteButtonColor", new Color(0.8352941274642944d, 0d, 0d, 1d));
            Add("TranslucidButtonColor", new Color(1d, 1d, 1d, 0.20000000298023224d));

            Add("PlaceholderColor", new Color(0.8980392217636108d, 0.8980392217636108d, 0.8980392217636108d, 1d));
            Add("EntryAndEditorsBackgroundColor", new Color(1d, 1d, 1d, 1d));
            Add("EntryAndEditorsBorderColor", new Color(0.8705882430076599d, 0.8705882430076599d, 0.8705882430076599d, 1d));
            Add("EntryAndEditorsBorderWidth", 1f);
            Add("EntryAndEditorsHorizontalPadding", 12f);

            Add("EntryHeightRequest", 44d);
            Add("EntryBorderCornerRadiusCornerRadius", 22f);
            Add("EntryBorderStyle", BorderStyle.Rectangle);

            Add("EditorBorderStyle", BorderStyle.Rectangle);
            Add("EditorHeightRequest", 100d);
            Add("EditorFontSize", 14d);
            Add("EditorBorderCornerRadiusCornerRadius", 11f);

            Add("RoundedLabelBackgroundColor", new Color(0.32156863808631897d, 0.3529411852359772d, 0.7333333492279053d, 1d));

            Add("MainMenuHeaderBackgroundColor", Color.Transparent);
            Add("MainMenuBackgroundColor", Color.Transparent);
            Add("MainMenuSeparatorColor", Color.Transparent);
            Add("MainMenuTextColor", new Color(0.20000000298023224d, 0.20000000298023224d, 0.20000000298023224d, 1d));
            Add("MainMenuIconColor", new Color(0.6352941393852234d, 0.13333334028720856d, 0.14901961386203766d, 1d));

            Add("ListViewSeparatorColor", new Color(0.9176470637321472d, 0.9254902005195618d, 0.9372549057006836d, 1d));
            Add("BaseSeparatorColor", new Color(0.48235294222831726d, 0.48235294222831726d, 0.48235294222831726d, 1d));

            Add("ChatRightBalloonBackgroundColor", new Color(0.32156863808631897d, 0.3529411852359772d, 0.7333333492279053d, 1d));
            Add("ChatBalloonFooterTextColor", new Color(1d, 1d, 1d, 1d));
            Add("ChatRightTextColor", new Color(1d, 1d, 1d, 1d));
            Add("ChatLeftTextColor", new Color(1d, 1d, 1d, 1d));

            var switchStyle = new Style(typeof(Switch))
            {
                ApplyToDerivedTypes = true,
                Setters =
                {
                    new Setter
                    {
                        Property = Switch.OnColorProperty,
                        Value = new OnPlatform<Color>
                        {
                            Platforms =
                            {
                                new On
                                {
                                    Platform = new List<string> { "iOS" },
                                    Value = (Color)this["AccentColor"]
                                }
                            }
                        }
                    }
                }
            };

            Add(switchStyle);
            Add("MainMenuBackgroundImageOpacity", 0.25d);
            Add("RatingsColor", new Color(1d, 0.7019608020782471d, 0d, 1d));
            Add("AndroidTabStripBackgroundColor", new Color(1d, 1d, 1d, 1d));
            Add("AndroidBottomTabStripBackgroundColor", new OnPlatform<Color>() { Default = (Color)this["NavigationBarEndBackgroundColor"] });
            Add("AndroidTabItemDefaultTextColor", new Color(0.6078431606292725d, 0.6078431606292725d, 0.6078431606292725d, 1d));
            Add("AndroidTabItemSelectedTextColor", new Color(0.6352941393852234d, 0.13333334028720856d, 0.14901961386203766d, 1d));
            Add("AndroidSelectedBackgroasundColor", new Color(1d, 0.09019608050584793d, 0.47843137383461d, 1d));
            Add("AndroidSelectedBackgroundColor", new OnPlatform<Color>() { Default = (Color)this["AccentColor"] });
            Add("SimpleTabDefaultStateTextColor", new Color(0.6549019813537598d, 0.6549019813537598d, 0.6549019813537598d, 1d));

            Add("NavigationBarGradient", new LinearGradient()
            {
                Angle = 135d,
                Colors =
                {
                    new GradientColor() { Color=(Color)this["NavigationBarEndBackgroundColor"], Position=0 },
                    new GradientColor() { Color=(Color)this["NavigationBarStartBackgroundColor"], Position=0.65 }
                }
            });

            Add("FlowsNavigationBarGradient", new LinearGradient()
            {
                Angle = 135d,
                Colors =
                {
                    new GradientColor() { Color=(Color)this["NavigationBarEndBackgroundColor"], Position=0 },
                    new GradientColor() { Color=(Color)this["NavigationBarStartBackgroundColor"], Position=0.65 }
                }
            });

            Add("MainMenuGradient", new LinearGradient()
            {
                Angle = 135d,
                Colors =
                {
                    new GradientColor() { Color=(Color)this["NavigationBarEndBackgroundColor"], Position=0 },
                    new GradientColor() { Color=(Color)this["NavigationBarStartBackgroundColor"], Position=0.65 }
                }
            });

            Add("PrimaryButtonGradient", new LinearGradient()
            {
                Angle = 135d,
                Colors =
                {
                    new GradientColor() { Color=(Color)this["PrimaryActionButtonStartColor"], Position=0 },
                    new GradientColor() { Color=(Color)this["PrimaryActionButtonEndColor"], Position=1 }
                }
            });

            Add("BasePageGradient", new LinearGradient()
            {
                Angle = 180,
                Colors =
                {
                    new GradientColor()  {
                        Color= Color.FromHex("#F6F6F6"),
                        Position=0
                    },
                    new GradientColor(){
                        Color=Color.White,
                        Position=1
                    }
                }
            });

            Add("CustomActionSheetGradient", new LinearGradient()
            {
                Angle = 0,
                Colors =
                {
                    new GradientColor()  {
                        Color=(Color)this["InverseTextColor"],
                        Opacity=0
                    },
                    new GradientColor(){
                        Color=(Color)this["InverseTextColor"],
                        Opacity=0.10
                    }                   
                }
            });

            Add("SimpleDialogBodyGradient", new LinearGradient()
            {
                Angle = 135,
                Colors =
                {
                    new GradientColor()  {
                        Color=(Color)this["BasePageColor"]
                    }
                }
            });

            Add("SimpleDialogBodyInverseGradient", new LinearGradient()
            {
                Angle = 135,
                Colors =
                {
                    new GradientColor()  {
                        Color=(Color)this["NavigationBarEndBackgroundColor"],
                        Position=0
                    },
                    new GradientColor(){
                        Color=(Color)this["NavigationBarStartBackgroundColor"],
                        Position=0.65
                    }
                }
            });

            Add("SimpleDialogTitleGradient", new LinearGradient()
            {
                Angle = 90,
                Colors =
                {
                    new GradientColor()  {
                        Color=(Color)this["PrimaryActionButtonStartColor"],
                        Position=0
                    },
                    new GradientColor(){
                        Color=(Color)this["PrimaryActionButtonEndColor"],
                        Position=1
                    }
                }
            });

            Add("DashboardCardItemTemplateGradient", new LinearGradient()
            {
                Angle = 0,
                Colors =
                {
                    new GradientColor()  {
                        Color=(Color)this["BasePageColor"],
                        Opacity=0
                    },
                    new GradientColor(){
                        Color=(Color)this["BasePageColor"],
                        Opacity=0.5
                    }
                }
            });

            Add("DashboardItemTemplateGradient", new LinearGradient()
            {
                Angle = 45,
                Colors =
                {
                    new GradientColor()  {
                        Color=(Color)this["AccentColor"],
                        Opacity=0
                    },
                    new GradientColor(){
                        Color=(Color)this["AccentColor"],
                        Opacity=0.20
                    }
                }
            });

            Add("DashboardAppNotificationItemTemplateGradient", new LinearGradient()
            {
                Angle = 45,
                Colors =
                {
                    new GradientColor()  {
                        Color=(Color)this["AccentColor"],
                        Opacity=0
                    },
                    new GradientColor(){
                        Color=(Color)this["AccentColor"],
                        Opacity=0.50
                    }
                }
            });

            Add("DashboardVariantItemTemplateGradient", new LinearGradient()
            {
                Angle = 45,
                Colors =
                {
                    new GradientColor()  {
                        Color=(Color)this["ComplementColor"],
                        Opacity=0
                    },
                    new GradientColor(){
                        Color=(Color)this["ComplementColor"],
                        Opacity=0.50
                    }
                }
            });

            Add("DashboardItemTemplateImageGradient", new LinearGradient()
            {
                Angle = 45,
                Colors =
                {
                    new GradientColor()  {
                        Color=(Color)this["ComplementColor"],
                        Opacity=0
                    },
                    new GradientColor(){
                        Color=(Color)this["ComplementColor"],
                        Opacity=0.95
                    }
                }
            });

            Add("CategoriesListItemTemplateGradient", new LinearGradient()
            {
                Angle = 0,
                Colors =
                {
                    new GradientColor()  {
                        Color=(Color)this["BasePageColor"],
                        Opacity=0
                    },
                    new GradientColor(){
                        Color=(Color)this["BasePageColor"],
                        Opacity=0.10
                    }
                }
            });

            Add("WalkthroughFlatStepItemTemplateGradient", new LinearGradient()
            {
                Angle = -45,
                Colors =
                {
                    new GradientColor()  {
                        Color=(Color)this["BasePageColor"],
                        Opacity=0
                    },
                    new GradientColor(){
                        Color=(Color)this["BasePageColor"],
                        Opacity=0.25
                    }
                }
            });

            Add("LightBackgroundGradient", new LinearGradient()
            {
                Angle = 120,
                Colors =
                {
                        new GradientColor() { Color=Color.FromHex("#FBFEFF"), Position= 0 },
                        new GradientColor() { Color=Color.FromHex("#EFF1F3"), Position= 1 }
                }
            });

            Add("ScrollViewBottomGradientMaskGradient", new LinearGradient()
            {
                Angle = 180,
                Colors =
                {
                    new GradientColor()  {
                        Color=(Color)this["MainWrapperBackgroundColor"],
                        Opacity= 0,
                        Position= 0
                    },
                    new GradientColor()  {
                        Color=(Color)this["MainWrapperBackgroundColor"],
                        Opacity=0.8,
                        Position= 0.5
                    },
                    new GradientColor()  {
                        Color=(Color)this["MainWrapperBackgroundColor"],
                        Opacity=1,
                        Position=1
                    }
                }
            });

            Add("MainMenuLogoStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter {
                        Property= VisualElement.HeightRequestProperty,
                        Value=90d
                    }
                }
            });

            Add("MainMenuImageContainerStyle", new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter {
                        Property= View.VerticalOptionsProperty,
                        Value=LayoutOptions.FillAndExpand
                    }
                }
            });

            Add("MainMenuImageStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter {
                        Property= Grid.RowSpanProperty,
                        Value=1
                    }
                }
            });

            Add("MainMenuPathStyle", new Style(typeof(Xamarin.Forms.Shapes.Path))
            {
                Setters =
                {
                    new Setter {
                        Property = Grid.RowSpanProperty,
                        Value=1
                    }
                }
            });

            Add(new Style(typeof(Xamarin.Forms.Shapes.Ellipse))
            {
                Setters =
                {
                    new Setter {
                        Property = Xamarin.Forms.Shapes.Shape.StrokeProperty,
                        Value=new SolidColorBrush(Color.FromHex("#FF89080F"))
                    }
                }
            });

            Add("WelcomeDarkLayerStyle", new Style(typeof(BoxView))
            {
                Setters =
                {
                    new Setter {
                        Property = VisualElement.OpacityProperty,
                        Value=0d
                    },
                    new Setter {
                        Property = VisualElement.BackgroundColorProperty,
                        Value=Color.Black
                    }
                }
            });

            Add("WelcomeContainerStyle", new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter {
                        Property= Layout.PaddingProperty,
                        Value=new Thickness(0d, 20d, 0d, 0d)
                    },
                    new Setter
                    {
                        Property= grial.Effects.ApplyIOSSafeAreaAsPaddingProperty,
                        Value=IOSSafeArea.Top
                    }
                }
            });

            Add("WelcomeLogoStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter {
                        Property= VisualElement.TranslationYProperty,
                        Value=58d
                    },
                    new Setter {
                        Property= VisualElement.ScaleProperty,
                        Value=1.4d
                    }
                }
            });

            Add("LoginBackgroundStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter {
                        Property= Image.AspectProperty,
                        Value=Aspect.Fill
                    },
                    new Setter {
                        Property= View.VerticalOptionsProperty,
                        Value=LayoutOptions.StartAndExpand
                    },
                    new Setter {
                        Property= VisualElement.IsVisibleProperty,
                        Value=false
                    }
                }
            });

            Add("CloseButtonStyle", new Style(typeof(grial.CardView))
            {
                Setters =
                {
                    new Setter
                    {
                        Property= CardView.BackgroundColorProperty,
                        Value=Color.Transparent
                    }
                }
            });

            Add("CornerCloseIconStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter {
                        Property= Label.TextColorProperty,
                        Value=Color.Black
                    },
                    new Setter {
                        Property= Label.FontSizeProperty,
                        Value=28d
                    },
                    new Setter{
                        Property= VisualElement.IsVisibleProperty,
                        Value=false
                    }
                }
            });

            Add("CloseIconStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter {
                        Property= Label.TextColorProperty,
                        Value=Color.Black
                    },
                    new Setter {
                        Property= Label.FontSizeProperty,
                        Value=28d
                    }
                }
            });

            Add("SmallLoginLogoStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter {
                        Property= VisualElement.HeightRequestProperty,
                        Value=60d
                    },
                    new Setter {
                        Property= VisualElement.IsVisibleProperty,
                        Value=false
                    }
                }
            });

            Add("LoginLogoStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter {
                        Property= Image.SourceProperty,
                        Value=ImageSource.FromFile("logo.png")
                    },
                    new Setter {
                        Property= VisualElement.HeightRequestProperty,
                        Value=90d
                    }
                }
            });

            Add("LoginContainerStyle", new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter
                    {
                        Property= grial.Effects.ApplyIOSSafeAreaAsPaddingProperty,
                        Value=IOSSafeArea.Bottom
                    }
                }
            });

            Add("LoginFormLogoStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter {
                        Property= VisualElement.IsVisibleProperty,
                        Value=false
                    }
                }
            });

            Add("LoginLargeLogoStyle", new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter {
                        Property= VisualElement.IsVisibleProperty,
                        Value=true
                    }
                }
            });

            Add("TabletCloseIconStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter {
                        Property= Label.TextColorProperty,
                        Value=Color.Black
                    },
                    new Setter {
                        Property= Label.FontSizeProperty,
                        Value=28d
                    },
                    new Setter{
                        Property= VisualElement.IsVisibleProperty,
                        Value=false
                    }
                }
            });

            Add("TabletLoginFormStyle", new Style(typeof(grial.CardView))
            {
                Setters =
                {
                    new Setter {
                        Property= grial.CardView.PaddingProperty,
                        Value=new Thickness(50d, 20d)
                    }
                }
            });
            #endregion
        }
    }
}
