/*
 * Builds the registration page's view tree in code: it adds page-level styles to Resources, then
 * builds a header row and a scrollable two-column form. The form's entries, pickers, checkboxes
 * and button bind by path to the page's binding context. Helper methods build each repeated piece.
 * GetResource checks the page's own dictionary before the application's, so the styles must be
 * added before any control that reads them.
 */
using Orders;
using Xamarin.Forms;

namespace Orders.Views
{
	public partial class RegisterPage : ContentPageBase
	{
		/// <summary>
		/// Form rows 0 to 6 are Auto rows for fields and sections, and row 7 is a Star row that
		/// holds the button; any new row index must fit this scheme.
		/// </summary>
		private void InitializeComponent()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			Resources.Add("CheckboxFrameStyle", new Style(typeof(Frame))
			{
				Setters =
				{
					new Setter { Property = Frame.HasShadowProperty, Value = false },
					new Setter { Property = Frame.CornerRadiusProperty, Value = 4f },
					new Setter { Property = VisualElement.HeightRequestProperty, Value = 20d },
					new Setter { Property = VisualElement.WidthRequestProperty, Value = 20d },
					new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(0) },
					new Setter { Property = Frame.BorderColorProperty, Value = GetResource("AccentColor") },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start },
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start }
				}
			});

			Resources.Add("CheckboxStyle", new Style(typeof(UXDivers.Grial.Checkbox))
			{
				Setters =
				{
					new Setter { Property = UXDivers.Grial.Checkbox.CheckedBackgroundColorProperty, Value = Color.Transparent },
					new Setter { Property = UXDivers.Grial.Checkbox.CheckedBorderColorProperty, Value = Color.Transparent },
					new Setter { Property = UXDivers.Grial.Checkbox.UncheckedBorderColorProperty, Value = Color.Transparent },
					new Setter { Property = UXDivers.Grial.Checkbox.IconColorProperty, Value = Color.White },
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start },
					new Setter { Property = VisualElement.TranslationXProperty, Value = -3d },
					new Setter { Property = VisualElement.TranslationYProperty, Value = -2d },
					new Setter { Property = UXDivers.Grial.Checkbox.IconFontSizeProperty, Value = 16d }
				}
			});

			Resources.Add("Transparent", new Color(1, 1, 1, 0));

			var rootGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = 60 },
					new RowDefinition { Height = GridLength.Star }
				}
			};
			rootGrid.SetValue(UXDivers.Grial.Effects.ApplyIOSSafeAreaAsPaddingProperty, UXDivers.Grial.IOSSafeArea.Left | UXDivers.Grial.IOSSafeArea.Right);

			rootGrid.Children.Add(new Label
			{
				Text = "Create Account",
				FontSize = 18,
				FontFamily = (string)GetResource("AppBoldFontFamily"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			});

			var closeLabel = new Label
			{
				Text = "\uE929",
				FontSize = 28,
				FontFamily = (string)GetResource("IconsFontFamily"),
				TextColor = Color.Black,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Margin = new Thickness(0, 0, 20, 0)
			};
			var closeTap = new TapGestureRecognizer();
			closeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseModalCommand");
			closeLabel.GestureRecognizers.Add(closeTap);
			rootGrid.Children.Add(closeLabel);

			var scrollView = new ScrollView { VerticalScrollBarVisibility = ScrollBarVisibility.Never };
			Grid.SetRow(scrollView, 1);

			var formGrid = new Grid
			{
				ColumnSpacing = 16,
				Padding = new Thickness(20, 0, 20, 8),
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};
			for (int row = 0; row < 7; row++)
			{
				formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}
			formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var firstNameEntry = CreateEntry("First Name *", "FirstName", RegexHelper.NonEmptyRegex);
			formGrid.Children.Add(firstNameEntry);

			var lastNameEntry = CreateEntry("Last Name *", "LastName", RegexHelper.NonEmptyRegex);
			Grid.SetColumn(lastNameEntry, 1);
			formGrid.Children.Add(lastNameEntry);

			var emailEntry = CreateEntry("Email *", "Email", RegexHelper.EmailRegex);
			Grid.SetRow(emailEntry, 1);
			Grid.SetColumnSpan(emailEntry, 2);
			formGrid.Children.Add(emailEntry);

			var phoneEntry = CreateEntry("Mobile Number *", "MobilePhone", RegexHelper.PhoneRegex);
			phoneEntry.SetValue(CustomEntry.KeyboardProperty, Keyboard.Telephone);
			phoneEntry.SetValue(CustomEntry.MaskProperty, "XXX XXX-XXXX");
			Grid.SetRow(phoneEntry, 2);
			Grid.SetColumnSpan(phoneEntry, 2);
			formGrid.Children.Add(phoneEntry);

			var passwordEntry = CreateEntry("Password *", "RegisterPassword", RegexHelper.RegisterPasswordRegex);
			passwordEntry.SetValue(CustomEntry.IsPasswordProperty, true);
			Grid.SetRow(passwordEntry, 3);
			Grid.SetColumnSpan(passwordEntry, 2);
			formGrid.Children.Add(passwordEntry);

			var monthPicker = CreateBirthdatePicker("Months", "SelectedMonthIndex");
			monthPicker.SetValue(CustomFieldBase.TitleProperty, "Birthdate *");
			Grid.SetRow(monthPicker, 4);
			formGrid.Children.Add(monthPicker);

			var dayPicker = CreateBirthdatePicker("Days", "SelectedDayIndex");
			dayPicker.VerticalOptions = LayoutOptions.EndAndExpand;
			Grid.SetRow(dayPicker, 4);
			Grid.SetColumn(dayPicker, 1);
			formGrid.Children.Add(dayPicker);

			var notificationsGrid = CreateSection(5, "Notification Settings");
			notificationsGrid.Children.Add(CreateOptionGroup(1, "EnableSmsNotifications", "SendSmsStatuses",
				"Send me SMS notifications about my order status", "(Standard texting fees may apply)", false));
			notificationsGrid.Children.Add(CreateOptionGroup(2, "EnableEmailNotifications", "SendEmailStatuses",
				"Send me email notifications about my order status", null, false));
			formGrid.Children.Add(notificationsGrid);

			var newsGrid = CreateSection(6, "Opt-ins for News & Offers");
			newsGrid.Children.Add(CreateOptionGroup(1, "EnableSmsNotifications", "SendSmsNews",
				"Yes, send me news and special offers by SMS", "(Standard texting fees may apply)", true));
			newsGrid.Children.Add(CreateOptionGroup(2, "EnableEmailNotifications", "SendEmailNews",
				"Yes, send me news and special offers by Email", "(I can unsubscribe any time)", false));
			formGrid.Children.Add(newsGrid);

			var createButton = new Button
			{
				Text = "CREATE",
				Style = (Style)GetResource("PrimaryActionButtonStyle"),
				VerticalOptions = LayoutOptions.EndAndExpand,
				Margin = new Thickness(0, 12, 0, 0)
			};
			createButton.SetBinding(Button.CommandProperty, "SignUpCommand");
			Grid.SetRow(createButton, 7);
			Grid.SetColumnSpan(createButton, 2);
			formGrid.Children.Add(createButton);

			scrollView.Content = formGrid;
			rootGrid.Children.Add(scrollView);

			Content = rootGrid;
		}

		private object GetResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
				return value;

			// The application dictionary's indexer throws KeyNotFoundException when the key is
			// missing there too.
			return Application.Current.Resources[key];
		}

		private static CustomEntry CreateEntry(string title, string path, string regex)
		{
			var entry = new CustomEntry();
			entry.SetValue(CustomFieldBase.TitleProperty, title);
			// The two-way binding writes edits back to the view model property named by path.
			entry.SetBinding(CustomEntry.TextProperty, path, BindingMode.TwoWay);
			entry.Margin = new Thickness(0, 12, 0, 0);
			entry.SetValue(CustomEntry.RegexValidationProperty, regex);
			return entry;
		}

		private static CustomPicker CreateBirthdatePicker(string itemsPath, string selectedIndexPath)
		{
			var picker = new CustomPicker();
			picker.SetBinding(CustomPicker.ItemsSourceProperty, itemsPath);
			picker.SetBinding(CustomPicker.SelectedIndexProperty, selectedIndexPath, BindingMode.TwoWay);
			picker.SetValue(CustomFieldBase.PlaceholderProperty, "Select here");
			// The month and day pickers both bind to PromptForBirthday, so they show or hide
			// together.
			picker.SetBinding(VisualElement.IsVisibleProperty, "PromptForBirthday");
			picker.Margin = new Thickness(0, 12, 0, 0);
			return picker;
		}

		/// <summary>
		/// Places the section on the given form row across both columns, with the title in row 0,
		/// and callers put option groups in rows 1 and 2.
		/// </summary>
		private Grid CreateSection(int row, string title)
		{
			var section = new Grid
			{
				RowSpacing = 12,
				Margin = new Thickness(0, 12, 0, 0),
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Star }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};
			Grid.SetRow(section, row);
			Grid.SetColumnSpan(section, 2);

			// Hidden only when neither SMS nor email notifications are enabled.
			var hiddenTrigger = new MultiTrigger(typeof(View));
			// A MultiTrigger applies only while every condition holds, so one enabled flag keeps
			// the section visible.
			hiddenTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("EnableSmsNotifications"), Value = false });
			hiddenTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("EnableEmailNotifications"), Value = false });
			hiddenTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
			section.Triggers.Add(hiddenTrigger);

			var titleLabel = new Label
			{
				Text = title,
				FontFamily = (string)GetResource("AppBoldFontFamily"),
				FontSize = 18,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumnSpan(titleLabel, 2);
			section.Children.Add(titleLabel);

			return section;
		}

		private Grid CreateOptionGroup(int row, string visibilityPath, string checkedPath, string text, string hint, bool frameSpansRows)
		{
			var group = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 2,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};
			Grid.SetRow(group, row);
			Grid.SetColumnSpan(group, 2);
			// For example, the SMS news option appears only while EnableSmsNotifications is true.
			group.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);

			var frame = new Frame
			{
				Style = (Style)GetResource("CheckboxFrameStyle"),
				BackgroundColor = (Color)GetResource("Transparent")
			};
			// The checkbox's own colors are transparent, so this frame trigger is what shows
			// AccentColor while checkedPath is true.
			var checkedTrigger = new DataTrigger(typeof(Frame)) { Binding = new Binding(checkedPath), Value = true };
			checkedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("AccentColor") });
			frame.Triggers.Add(checkedTrigger);
			// When true, the frame also covers the hint row, and the SMS news option uses this.
			if (frameSpansRows)
			{
				Grid.SetRowSpan(frame, 2);
			}
			group.Children.Add(frame);

			var checkbox = new UXDivers.Grial.Checkbox
			{
				Style = (Style)GetResource("CheckboxStyle")
			};
			// The checkbox writes checkedPath, which in turn drives the frame trigger above.
			checkbox.SetBinding(UXDivers.Grial.Checkbox.IsCheckedProperty, checkedPath, BindingMode.TwoWay);
			Grid.SetRowSpan(checkbox, 2);
			group.Children.Add(checkbox);

			var textLabel = new Label
			{
				Text = text,
				FontSize = 12,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(textLabel, 1);
			group.Children.Add(textLabel);

			// With a null hint, row 1 has no children, so its Auto height collapses.
			if (hint != null)
			{
				var hintLabel = new Label
				{
					Text = hint,
					FontSize = 12,
					VerticalOptions = LayoutOptions.Center,
					TextColor = (Color)GetResource("BaseLightTextColor")
				};
				Grid.SetRow(hintLabel, 1);
				Grid.SetColumn(hintLabel, 1);
				group.Children.Add(hintLabel);
			}

			return group;
		}
	}
}
