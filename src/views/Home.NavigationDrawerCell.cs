/*
 * Builds a list cell for a navigation drawer entry that shows either a faint horizontal separator
 * or an icon-and-title row. Both views sit in the same grid row, and bindings to the item's
 * IsSeparator and IsNotSeparator flags decide which one is visible.
 */
namespace Belvara.views {
    using Xamarin.Forms;
    
    
    public partial class Home {
        
        private static ViewCell CreateNavigationDrawerItemCell() {
            var grid = new Grid {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // A single auto-height row holds both children, so they overlap; only one should be
            // visible at a time.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var separator = new BoxView {
                HeightRequest = 0.8,
                Color = Color.Black,
                Opacity = 0.2,
                Margin = new Thickness(0, 7, 0, 7)
            };
            Grid.SetRow(separator, 0);
            separator.SetBinding(VisualElement.IsVisibleProperty, "IsSeparator");
            grid.Children.Add(separator);

            var itemLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Padding = new Thickness(20, 10, 0, 10)
            };
            Grid.SetRow(itemLayout, 0);
            // This flag is bound separately from IsSeparator, so the bound item must keep the two
            // flags opposite.
            itemLayout.SetBinding(VisualElement.IsVisibleProperty, "IsNotSeparator");

            var icon = new Image {
                WidthRequest = 25,
                HeightRequest = 25,
                VerticalOptions = LayoutOptions.Center,
                Opacity = 0.6
            };
            icon.SetBinding(Image.SourceProperty, "Icon");
            itemLayout.Children.Add(icon);

            var title = new Label {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            title.SetBinding(Label.TextProperty, "Title");
            // The item supplies the text color, so each entry can be tinted differently.
            title.SetBinding(Label.TextColorProperty, "TextColor");
            itemLayout.Children.Add(title);

            grid.Children.Add(itemLayout);

            // Each call builds a new grid and controls, so no views are shared between cells.
            return new ViewCell { View = grid };
        }
    }
}
