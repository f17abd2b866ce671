/*
 * Registers named data templates, each building its view when applied, and a chat message selector
 * wired to two of them; lookups search this dictionary first, then application resources.
 */
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using PeltaVex.Core.Localization;
using PeltaVex.DataTemplateSelectors;

namespace PeltaVex.Resources.Styles;

[XamlFilePath("Resources/Styles/DataTemplates.xaml")]
public partial class DataTemplates : ResourceDictionary
{
	public DataTemplates()
	{
		InitializeComponent();
    }

	/// <summary>
	/// The two message templates must be added before the selector reads them back through
	/// FindResource.
	/// </summary>
	private void InitializeComponent()
	{
		Add("CollectionEmptyViewTemplate", new DataTemplate(CreateCollectionEmptyView));
		Add("ClientItemTemplate", new DataTemplate(CreateClientItemView));
		Add("MessengerStaffItemTemplate", new DataTemplate(CreateMessengerStaffItemView));
		Add("AdminServiceItemTemplate", new DataTemplate(CreateAdminServiceItemView));
		Add("AddAdditionalServiceItemTemplate", new DataTemplate(CreateAddAdditionalServiceItemView));
		Add("TheirMessageDataTemplate", new DataTemplate(CreateTheirMessageView));
		Add("MyMessageDataTemplate", new DataTemplate(CreateMyMessageView));

		var chatMessageDataTemplateSelector = new ChatMessageDataTemplateSelector();
		chatMessageDataTemplateSelector.MyMessageDataTemplate = (DataTemplate)FindResource("MyMessageDataTemplate");
		chatMessageDataTemplateSelector.TheirMessageDataTemplate = (DataTemplate)FindResource("TheirMessageDataTemplate");
		Add("chatMessageDataTemplateSelector", chatMessageDataTemplateSelector);
	}

	private object CreateCollectionEmptyView()
	{
		var grid = new Grid();
		var label = new Label
		{
			HorizontalTextAlignment = TextAlignment.Center,
			Style = FindResource("MicroLabelStyle") as Style,
			FontSize = 8d,
			Text = AppResources.empty_list,
			TextColor = FindResource("Gray300") as Color,
			VerticalTextAlignment = TextAlignment.Center
		};
		grid.Children.Add(label);
		return grid;
	}

	/// <summary>
	/// Returns null when neither dictionary holds the key.
	/// </summary>
	private object FindResource(string key)
	{
		if (TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
