/*
 * Builds the visual template for one event in a list: a card whose top is a banner image with a
 * small event-type badge laid over its top-right corner, followed by the name, type, place, date
 * and tags. Every text and the banner are bound by property path, so a cell shows whatever object
 * becomes its binding context.
 */
using Belvara.viewmodels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvara.views
{
    public partial class Home : MasterDetailPage
    {
        /// <summary>
        /// Static and stateless, so each call returns a new cell with its own controls and
        /// bindings.
        /// </summary>
        private static ViewCell CreateEventCell()
        {
            var secondaryText = Color.FromHex("#757575");

            // The fixed height (200 on phones, 280 on tablets) sizes the banner, because the
            // AspectFill image fills whatever space the grid gives it.
            var bannerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = new OnIdiom<double> { Phone = 200d, Tablet = 280d }
            };
            // A single star row lets the banner and the badge share row 0 and overlap instead of
            // stacking.
            bannerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var banner = new Image
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFill
            };
            // The binding path is resolved against the cell's binding context, so a string URL or
            // path is converted to an image source.
            banner.SetBinding(Image.SourceProperty, "BannerUrl");
            Grid.SetRow(banner, 0);
            bannerGrid.Children.Add(banner);

            // The indexer on the application resources throws if no "ColorAccent" entry exists, so
            // that resource must be defined before any cell is built.
            var typeLabel = new Label
            {
                TextColor = (Color)Application.Current.Resources["ColorAccent"],
                LineBreakMode = LineBreakMode.TailTruncation
            };
            typeLabel.SetBinding(Label.TextProperty, "EvenTipoDescripcion");

            // The End and Start options push the badge to the top-right of the banner cell, and
            // its margin keeps it off the edges.
            var typeBadge = new Frame
            {
                BackgroundColor = Color.FromHex("#212121"),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(5d, 1d, 5d, 1d),
                Margin = new Thickness(5d, 7d, 5d, 5d),
                Content = typeLabel
            };
            // The badge is added after the banner, so it is drawn on top of it.
            Grid.SetRow(typeBadge, 0);
            bannerGrid.Children.Add(typeBadge);

            var nameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Margin = new Thickness(10d, 5d, 10d, 0d)
            };
            // Binding paths are case-sensitive and these names mix casing, so each must match its
            // source property exactly.
            nameLabel.SetBinding(Label.TextProperty, "evenNombre");

            var eventTypeLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(10d, 0d, 10d, 0d)
            };
            eventTypeLabel.SetBinding(Label.TextProperty, "tipoEventoDesc");

            var placeLabel = new Label
            {
                TextColor = secondaryText,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            placeLabel.SetBinding(Label.TextProperty, "evenLugar");

            var placeRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10d, 10d, 10d, 0d)
            };
            // The icon is named by platform resource name, and its reduced opacity matches the
            // grey secondary text.
            placeRow.Children.Add(new Image { Source = "ic_location_on_black_24dp", Opacity = 0.6 });
            placeRow.Children.Add(placeLabel);

            var dateLabel = new Label
            {
                TextColor = secondaryText,
                VerticalOptions = LayoutOptions.Center
            };
            dateLabel.SetBinding(Label.TextProperty, "FechaInicio");

            var dateRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10d, 10d, 10d, 0d)
            };
            dateRow.Children.Add(new Image { Source = "ic_date_range_black_24dp", Opacity = 0.6 });
            dateRow.Children.Add(dateLabel);

            var tagsLabel = new Label
            {
                Margin = new Thickness(10d, 5d, 10d, 0d),
                TextColor = secondaryText,
                LineBreakMode = LineBreakMode.WordWrap
            };
            tagsLabel.SetBinding(Label.TextProperty, "EventTags");

            // With zero spacing, the gaps between rows come only from each child's own margins.
            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0d
            };
            content.Children.Add(bannerGrid);
            content.Children.Add(nameLabel);
            content.Children.Add(eventTypeLabel);
            content.Children.Add(placeRow);
            content.Children.Add(dateRow);
            content.Children.Add(tagsLabel);

            // The 10-unit bottom padding keeps the tags off the card edge, and the shadow is shown
            // only on Android.
            var card = new Frame
            {
                Padding = new Thickness(0d, 0d, 0d, 10d),
                HasShadow = Device.RuntimePlatform == Device.Android,
                Margin = new OnIdiom<Thickness>
                {
                    Phone = new Thickness(10d, 5d, 10d, 5d),
                    Tablet = new Thickness(10d, 5d, 10d, 10d)
                },
                Content = content
            };

            return new ViewCell { View = card };
        }
    }
}
