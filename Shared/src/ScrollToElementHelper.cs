/*
 * Lets a bound integer drive scrolling in a ScrollView. An index of zero or more scrolls to that
 * child of the StackLayout named "options", and -2 scrolls to the element named "size". After
 * either value is handled, the property is put back to -1, so setting the same number again raises
 * a new change. Only ScrollView targets react, and other values are ignored.
 */
using System;
using Xamarin.Forms;

namespace Shared
{
	public static class ScrollToElementHelper
	{
		public static readonly BindableProperty IndexChildElementProperty =
			BindableProperty.CreateAttached(
				propertyName: "IndexChildElement",
				returnType: typeof(int),
				declaringType: typeof(ScrollToElementHelper),
				defaultValue: -1,
				defaultBindingMode: BindingMode.OneWay,
				propertyChanged: OnScrollToElementChanged);

		public static void SetIndexChildElement(BindableObject view, int index)
		{
			view.SetValue(IndexChildElementProperty, index);
		}

		public static int GetIndexChildElement(BindableObject view)
		{
			return (int)view.GetValue(IndexChildElementProperty);
		}

		static void OnScrollToElementChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var scrollToElementObject = bindable as ScrollView;
			if (scrollToElementObject == null)
			{
				return;
			}

			if (newValue is int index)
			{
				if (index > -1)
				{
					// An index past the end of the options children scrolls nowhere but still
					// resets the property.
					if (((Element)scrollToElementObject).FindByName("options") is StackLayout options && options.Children.Count > index)
					{
						View child = options.Children[index];

						ScrollToElement(scrollToElementObject, child);
					}
					// Setting -1 calls this handler again, which then does nothing because -1
					// matches neither branch.
					SetIndexChildElement(scrollToElementObject, -1);
					return;
				}
                else if (index == -2)
                {
					object sizes = ((Element)scrollToElementObject).FindByName("size");

					if (sizes != null)
					{
						if (sizes is VisualElement sizeElement)
						{
							ScrollToElement(scrollToElementObject, sizeElement);
						}
					}
					SetIndexChildElement(scrollToElementObject, -1);
				}
			}
		}

		static void ScrollToElement(ScrollView scrollView, VisualElement element)
		{
			double y = 0;
			if (element != null)
			{
				y = element.Y;
				var parentElement = (VisualElement)element.Parent;
				// Adds each ancestor's Y until the ScrollView is reached, giving the element's
				// offset in the scroll content. For example, Y 30 inside a layout at 200 gives
				// 230, and minus the 50-unit phone margin that is 180.
				while (parentElement != null && parentElement != scrollView)
				{
					y += parentElement.Y;
					parentElement = parentElement.Parent is VisualElement ? (VisualElement)parentElement.Parent : null;
				}

				y -= Device.Idiom == TargetIdiom.Tablet ? 40 : 50;

				Device.BeginInvokeOnMainThread(async () => await scrollView.ScrollToAsync(0, y, true));
			}
		}
	}
}
