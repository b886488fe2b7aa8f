using Xamarin.Forms;

namespace Belvara.views
{
	public partial class Home : MasterDetailPage
	{
		/// <summary>
		/// The getter builds a new DataTemplate on every read. Each template calls
		/// CreateEmpresaCell once per cell it realizes, so no two cells share controls.
		/// </summary>
		private static DataTemplate EmpresaTemplate => new DataTemplate(CreateEmpresaCell);

		private static ViewCell CreateEmpresaCell()
		{
			Image logo = new Image
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Binding paths are resolved against the cell's BindingContext and must match property
			// names exactly, including case. Note that this path starts with a capital letter
			// while the others start in lower case. A path that doesn't match leaves the property
			// unset rather than throwing.
			logo.SetBinding(Image.SourceProperty, "EmpLogoPath");
			// Logo and overlay share row 0, so they sit on top of each other. Children added later
			// draw above earlier ones, so the overlay covers the logo.
			Grid.SetRow(logo, 0);

			BoxView overlay = new BoxView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Color = Color.Black,
				Opacity = 0.02
			};
			Grid.SetRow(overlay, 0);

			Grid logoGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// The grid has a single fixed-height row: 200 on phones and 280 on tablets. Both the
			// logo and the overlay stretch to fill it.
			logoGrid.RowDefinitions.Add(new RowDefinition
			{
				Height = new OnIdiom<GridLength> { Phone = 200, Tablet = 280 }
			});
			logoGrid.Children.Add(logo);
			logoGrid.Children.Add(overlay);

			Label nombre = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				FontAttributes = FontAttributes.Bold
			};
			nombre.SetBinding(Label.TextProperty, "empNombre");

			Label responsable = new Label { FontSize = 13 };
			responsable.SetBinding(Label.TextProperty, "responsable");

			StackLayout responsableRow = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					new Label { Text = "Responsable:", FontSize = 13 },
					responsable
				}
			};

			Label telefono = new Label { FontSize = 13 };
			telefono.SetBinding(Label.TextProperty, "empTelefono");

			Label zipCode = new Label { FontSize = 13 };
			zipCode.SetBinding(Label.TextProperty, "empZipCode");

			// With both values bound, the row reads as "Tel:", the phone number, ":", a dimmed
			// bold "ZIP", then the zip code.
			StackLayout telefonoRow = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					new Label { Text = "Tel:", FontSize = 13 },
					telefono,
					new Label
					{
						Text = ":",
						Margin = new Thickness(5, 0, 5, 0),
						FontSize = 13,
						VerticalOptions = LayoutOptions.Center
					},
					new Label
					{
						Text = "ZIP",
						FontSize = 13,
						Opacity = 0.8,
						FontAttributes = FontAttributes.Bold
					},
					zipCode
				}
			};

			Label direccion = new Label { FontSize = 13 };
			direccion.SetBinding(Label.TextProperty, "empDireccion");

			Label puesto = new Label { FontSize = 13 };
			puesto.SetBinding(Label.TextProperty, "pueNombre");

			Label pais = new Label { FontSize = 13 };
			pais.SetBinding(Label.TextProperty, "paiNombre");

			StackLayout puestoRow = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					puesto,
					new Label { Text = "-", FontSize = 13 },
					pais
				}
			};

			// Spacing 0 stacks the address line directly above the puesto–pais line with no gap.
			StackLayout direccionStack = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Children =
				{
					direccion,
					puestoRow
				}
			};

			// The top margin separates this block from the phone row.
			StackLayout direccionRow = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 10, 0, 0),
				Children =
				{
					new Image
					{
						// VerticalOptions Start keeps the icon level with the first address line
						// when the stack beside it grows taller.
						Source = "ic_location_on_black_24dp",
						Opacity = 0.7,
						VerticalOptions = LayoutOptions.Start
					},
					direccionStack
				}
			};

			StackLayout datos = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(10),
				Spacing = 0,
				Children =
				{
					nombre,
					responsableRow,
					telefonoRow,
					direccionRow
				}
			};

			StackLayout contenido = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Children =
				{
					logoGrid,
					datos
				}
			};

			// Zero padding lets the logo reach the frame's edges, and IsClippedToBounds trims
			// content to the frame. The shadow is enabled only when running on Android.
			Frame frame = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0),
				IsClippedToBounds = true,
				Margin = new OnIdiom<Thickness>
				{
					Tablet = new Thickness(25, 5, 25, 15),
					Phone = new Thickness(16, 5, 16, 10)
				},
				HasShadow = Device.RuntimePlatform == Device.Android,
				Content = contenido
			};

			return new ViewCell { View = frame };
		}

		/// <summary>
		/// This override only forwards to the base implementation and adds no behavior of its own.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}
	}
}
