/*
 * Builds the personal-information form in code. Styles and a "Transparent" color are put into the
 * view's resources first. Then an eight-row, two-column grid of entries, each bound two-way to a
 * PersonalInformation property, is assembled and set as Content. The two option sections come from
 * CreateSection and CreateOption, which look up resources by key through FindResource and turn
 * Grial expression objects into bindings via Evaluate. Resources must be registered before those
 * sections are built, because the options look up the checkbox styles and "Transparent" by key.
 */
using System.Reflection;
using Xamarin.Forms;

namespace Orders.Views
{
	public partial class PersonalInformationTemplate : global::Xamarin.Forms.ContentView
	{
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
			var checkboxFrameStyle = new Style(typeof(Frame));
			checkboxFrameStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
			checkboxFrameStyle.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 4f });
			checkboxFrameStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 20d });
			checkboxFrameStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 20d });
			checkboxFrameStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(0) });
			checkboxFrameStyle.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = FindResource("AccentColor") });
			checkboxFrameStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start });
			checkboxFrameStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
			Resources.Add("CheckboxFrameStyle", checkboxFrameStyle);

			var checkboxStyle = new Style(typeof(global::UXDivers.Grial.Checkbox));
			checkboxStyle.Setters.Add(new Setter { Property = global::UXDivers.Grial.Checkbox.CheckedBackgroundColorProperty, Value = Color.Transparent });
			checkboxStyle.Setters.Add(new Setter { Property = global::UXDivers.Grial.Checkbox.CheckedBorderColorProperty, Value = Color.Transparent });
			checkboxStyle.Setters.Add(new Setter { Property = global::UXDivers.Grial.Checkbox.UncheckedBorderColorProperty, Value = Color.Transparent });
			checkboxStyle.Setters.Add(new Setter { Property = global::UXDivers.Grial.Checkbox.IconColorProperty, Value = Color.White });
			checkboxStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
			checkboxStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start });
			checkboxStyle.Setters.Add(new Setter { Property = VisualElement.TranslationXProperty, Value = -3d });
			checkboxStyle.Setters.Add(new Setter { Property = VisualElement.TranslationYProperty, Value = -2d });
			checkboxStyle.Setters.Add(new Setter { Property = global::UXDivers.Grial.Checkbox.IconFontSizeProperty, Value = 16d });
			Resources.Add("CheckboxStyle", checkboxStyle);

			Resources.Add("Transparent", new Color(1, 1, 1, 0));

			var root = new Grid();
			root.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,Auto,Auto,Auto,Auto,Auto,Auto,Auto"));
			root.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,*"));
			root.ColumnSpacing = 16;
			root.RowSpacing = 0;
			root.Margin = new Thickness(20, 0);

			var firstNameEntry = new CustomEntry();
			firstNameEntry.SetValue(CustomFieldBase.TitleProperty, "First Name *");
			firstNameEntry.SetBinding(CustomEntry.TextProperty, new Binding("PersonalInformation.Name", BindingMode.TwoWay));
			firstNameEntry.SetValue(CustomEntry.RegexValidationProperty, RegexHelper.NonEmptyRegex);
			root.Children.Add(firstNameEntry);

			var lastNameEntry = new CustomEntry();
			lastNameEntry.SetValue(Grid.ColumnProperty, 1);
			lastNameEntry.SetValue(CustomFieldBase.TitleProperty, "Last Name *");
			lastNameEntry.SetBinding(CustomEntry.TextProperty, new Binding("PersonalInformation.Lastname", BindingMode.TwoWay));
			lastNameEntry.SetValue(CustomEntry.RegexValidationProperty, RegexHelper.NonEmptyRegex);
			root.Children.Add(lastNameEntry);

			var companyEntry = new CustomEntry();
			companyEntry.SetValue(Grid.RowProperty, 1);
			companyEntry.SetValue(Grid.ColumnSpanProperty, 2);
			companyEntry.SetValue(CustomFieldBase.TitleProperty, "Company");
			companyEntry.SetBinding(CustomEntry.TextProperty, new Binding("PersonalInformation.Company", BindingMode.TwoWay));
			companyEntry.SetValue(View.MarginProperty, new Thickness(0, 16, 0, 0));
			root.Children.Add(companyEntry);

			var emailEntry = new CustomEntry();
			emailEntry.SetValue(Grid.RowProperty, 2);
			emailEntry.SetValue(Grid.ColumnSpanProperty, 2);
			emailEntry.SetValue(CustomFieldBase.TitleProperty, "Email *");
			emailEntry.SetValue(CustomEntry.KeyboardProperty, new KeyboardTypeConverter().ConvertFromInvariantString("Email"));
			emailEntry.SetBinding(CustomEntry.TextProperty, new Binding("PersonalInformation.Email", BindingMode.TwoWay));
			emailEntry.SetValue(CustomEntry.RegexValidationProperty, RegexHelper.EmailRegex);
			emailEntry.SetValue(View.MarginProperty, new Thickness(0, 16, 0, 0));
			root.Children.Add(emailEntry);

			var phoneEntry = new CustomEntry();
			phoneEntry.SetValue(Grid.RowProperty, 3);
			phoneEntry.SetValue(Grid.ColumnSpanProperty, 2);
			phoneEntry.SetValue(CustomFieldBase.TitleProperty, "Mobile Phone *");
			phoneEntry.SetValue(CustomEntry.KeyboardProperty, new KeyboardTypeConverter().ConvertFromInvariantString("Telephone"));
			phoneEntry.SetBinding(CustomEntry.TextProperty, new Binding("PersonalInformation.Phone", BindingMode.TwoWay));
			phoneEntry.SetValue(CustomEntry.MaskProperty, "XXX XXX-XXXX");
			phoneEntry.SetValue(CustomEntry.RegexValidationProperty, RegexHelper.PhoneRegex);
			phoneEntry.SetValue(View.MarginProperty, new Thickness(0, 16, 0, 0));
			root.Children.Add(phoneEntry);

			var createAccountLayout = new StackLayout();
			createAccountLayout.SetValue(Grid.RowProperty, 4);
			createAccountLayout.SetValue(Grid.ColumnSpanProperty, 2);
			createAccountLayout.Orientation = StackOrientation.Horizontal;
			createAccountLayout.Margin = new Thickness(0, 16, 0, 0);

			var createAccountLabel = new Label();
			createAccountLabel.SetValue(Grid.ColumnProperty, 1);
			createAccountLabel.Text = "Create Account";
			createAccountLabel.VerticalOptions = LayoutOptions.Center;
			createAccountLayout.Children.Add(createAccountLabel);

			var createAccountSwitch = new Switch();
			createAccountSwitch.SetBinding(Switch.IsToggledProperty, new Binding("PersonalInformation.CreateAccount", BindingMode.TwoWay));
			createAccountSwitch.HorizontalOptions = LayoutOptions.EndAndExpand;
			createAccountSwitch.VerticalOptions = LayoutOptions.Center;
			createAccountLayout.Children.Add(createAccountSwitch);
			root.Children.Add(createAccountLayout);

			var passwordEntry = new CustomEntry();
			passwordEntry.SetValue(Grid.RowProperty, 5);
			passwordEntry.SetValue(Grid.ColumnSpanProperty, 2);
			passwordEntry.SetValue(CustomFieldBase.TitleProperty, "Password *");
			passwordEntry.SetValue(CustomEntry.IsPasswordProperty, true);
			passwordEntry.SetBinding(CustomEntry.TextProperty, new Binding("PersonalInformation.Password", BindingMode.TwoWay));
			passwordEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("PersonalInformation.CreateAccount"));
			passwordEntry.SetValue(CustomEntry.RegexValidationProperty, RegexHelper.NonEmptyRegex);
			passwordEntry.SetValue(View.MarginProperty, new Thickness(0, 16, 0, 0));
			root.Children.Add(passwordEntry);

			var notificationSection = CreateSection(6, "Notification Settings", new Thickness(0, 24, 0, 0), root);
			notificationSection.Children.Add(CreateOption(1, "PersonalInformation.EnableSmsNotifications", "PersonalInformation.SendSmsStatuses", "Send me SMS notifications about my order status", "(Standard texting fees may apply)", false, notificationSection, root));
			notificationSection.Children.Add(CreateOption(2, "PersonalInformation.EnableEmailNotifications", "PersonalInformation.SendEmailStatuses", "Send me email notifications about my order status", null, false, notificationSection, root));
			root.Children.Add(notificationSection);

			var offersSection = CreateSection(7, "Opt-ins for News & Offers", new Thickness(0, 8, 0, 0), root);
			offersSection.Children.Add(CreateOption(1, "PersonalInformation.EnableSmsNotifications", "PersonalInformation.SendSmsNews", "Yes, send me news and special offers by SMS", "(Standard texting fees may apply)", true, offersSection, root));
			offersSection.Children.Add(CreateOption(2, "PersonalInformation.EnableEmailNotifications", "PersonalInformation.SendEmailNews", "Yes, send me news and special offers by Email", "(I can unsubscribe any time)", false, offersSection, root));
			root.Children.Add(offersSection);

			Content = root;
		}

		private Grid CreateSection(int row, string title, Thickness margin, Grid root)
		{
			var section = new Grid();
			section.SetValue(Grid.RowProperty, row);
			section.SetValue(Grid.ColumnSpanProperty, 2);
			section.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("30,Auto,Auto"));
			section.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*"));
			section.RowSpacing = 12;
			section.Margin = margin;

			var visibility = new global::UXDivers.Grial.EvalExtension();
			visibility.SetBinding(global::UXDivers.Grial.ExpressionWithDefaultParametersBase.AProperty, new Binding("PersonalInformation.EnableSmsNotifications"));
			visibility.SetBinding(global::UXDivers.Grial.ExpressionWithDefaultParametersBase.BProperty, new Binding("PersonalInformation.EnableEmailNotifications"));
			visibility.SetBinding(global::UXDivers.Grial.ExpressionWithDefaultParametersBase.CProperty, new Binding("PersonalInformation.CreateAccount"));
			// Example: SMS on, email off and CreateAccount on give (true || false) & true, so the
			// section shows; with CreateAccount off it stays hidden whatever the channels are.
			visibility.SetValue(global::UXDivers.Grial.ExpressionWithDefaultParametersBase.ExpressionProperty, "(A || B) & C");
			// Passing the section, root and this as the target chain lets the extension resolve
			// its binding against the section's IsVisible, as it would when loaded from markup.
			section.SetBinding(VisualElement.IsVisibleProperty, Evaluate(visibility, VisualElement.IsVisibleProperty, section, root, this));

			var header = new Label();
			header.SetValue(Grid.ColumnSpanProperty, 2);
			header.Text = title;
			header.FontFamily = (string)FindResource("AppBoldFontFamily");
			header.FontSize = 18;
			header.VerticalOptions = LayoutOptions.Center;
			section.Children.Add(header);

			return section;
		}

		private Grid CreateOption(int row, string visiblePath, string checkedPath, string text, string note, bool frameSpansRows, Grid section, Grid root)
		{
			var option = new Grid();
			option.SetValue(Grid.RowProperty, row);
			option.SetValue(Grid.ColumnSpanProperty, 2);
			// Two fixed 20-unit rows hold the option text and the optional note. The 20x20 frame
			// fills only the first row unless frameSpansRows is set.
			option.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("20,20"));
			option.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*"));
			option.RowSpacing = 0;
			option.ColumnSpacing = 2;
			// Each option is hidden while its channel flag at visiblePath is false, independently
			// of the section's own visibility.
			option.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath));

			var frame = new Frame();
			if (frameSpansRows)
			{
				frame.SetValue(Grid.RowSpanProperty, 2);
			}
			frame.Style = (Style)FindResource("CheckboxFrameStyle");

			var background = new global::UXDivers.Grial.EvalExtension();
			background.SetBinding(global::UXDivers.Grial.ExpressionWithDefaultParametersBase.AProperty, new Binding(checkedPath));
			background.SetValue(global::UXDivers.Grial.ExpressionWithDefaultParametersBase.BProperty, FindResource("AccentColor"));
			background.SetValue(global::UXDivers.Grial.ExpressionWithDefaultParametersBase.CProperty, FindResource("Transparent"));
			// A checked option gets an accent-filled frame and an unchecked one a transparent
			// frame. The white check icon is drawn over this box.
			background.SetValue(global::UXDivers.Grial.ExpressionWithDefaultParametersBase.ExpressionProperty, "A ? B : C");
			frame.SetBinding(VisualElement.BackgroundColorProperty, Evaluate(background, VisualElement.BackgroundColorProperty, frame, option, section, root, this));
			option.Children.Add(frame);

			var checkbox = new global::UXDivers.Grial.Checkbox();
			// The checkbox spans both rows, and its style shifts it by -3, -2 so that it sits over
			// the 20x20 frame.
			checkbox.SetValue(Grid.RowSpanProperty, 2);
			checkbox.SetBinding(global::UXDivers.Grial.Checkbox.IsCheckedProperty, new Binding(checkedPath, BindingMode.TwoWay));
			checkbox.Style = (Style)FindResource("CheckboxStyle");
			option.Children.Add(checkbox);

			var label = new Label();
			label.SetValue(Grid.ColumnProperty, 1);
			label.Text = text;
			label.FontSize = 12;
			label.VerticalOptions = LayoutOptions.Center;
			option.Children.Add(label);

			// When note is null no second-row label is added, but the row still takes its fixed 20
			// units.
			if (note != null)
			{
				var noteLabel = new Label();
				noteLabel.SetValue(Grid.RowProperty, 1);
				noteLabel.SetValue(Grid.ColumnProperty, 1);
				noteLabel.Text = note;
				noteLabel.FontSize = 12;
				noteLabel.VerticalOptions = LayoutOptions.Center;
				noteLabel.TextColor = (Color)FindResource("BaseLightTextColor");
				option.Children.Add(noteLabel);
			}

			return option;
		}

		/// <summary>
		/// Builds a service provider that carries the target property and the object-and-parents
		/// chain, whose first element is the object being bound. It then asks the Grial extension
		/// for the resulting Binding.
		/// </summary>
		private Binding Evaluate(global::UXDivers.Grial.EvalExtension expression, BindableProperty property, params object[] objectAndParents)
		{
			var serviceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
			var target = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(objectAndParents, property, global::Xamarin.Forms.Internals.NameScope.GetNameScope(this));
			serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), target);
			serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), target);
			return ((global::Xamarin.Forms.Xaml.IMarkupExtension<Binding>)expression).ProvideValue(serviceProvider);
		}

		private object FindResource(string key)
		{
			// Looks in the view's own Resources first, then in the application's. A key found in
			// neither returns null.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			// value must be reset here, because when Resources is null the first TryGetValue never
			// runs. It also stays null if Application.Current or its Resources is null.
			value = null;
			Application.Current?.Resources?.TryGetValue(key, out value);
			return value;
		}
	}
}
