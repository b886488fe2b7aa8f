using System;
using System.Collections.Generic;
using System.Linq;
using Belvara.connections;
using Belvara.core;
using Belvara.databases;
using Belvara.models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.LocalNotifications;
using Belvara.enums;
using Belvara.viewmodels.model;

namespace Belvara.views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Home : MasterDetailPage
	{
		public static Home Instance = null;
		public static Page Detail = null;

		public enum PageType
		{
			Home,
			Empresa,
			Campanas,
			Enviados,
			Perfil,
			About,
			Settings,
			Modos,
			FAQS
		};

		public Home()
		{
			InitializeComponent();

			Instance = this;

			if (!Internet.Instance.IsConnected)
			{
				List<CtrlVisitas> c = null;
				using (VisitasRepository db = new VisitasRepository(AppData.Current.dbPath))
				{
					c = db.FindAll();
				}

				// Offline with stored visits, the constructor finishes quietly so those visits can
				// be uploaded later. Offline with none, it only warns and returns.
				if (c.Count <= 0)
				{
					DisplayAlert("Sin conexión a intenerte", 
						"Parece que no estas conectado a internet,\r\n"+
						"y no tienes ninguna visita en el equipo, \r\n"+
						"por favor conectate a internet y vuelve a intentarlo", 
						"Entendido");
					return;
				}
			}
			else
			{
				if (AppData.Current.LastUpdateGetConfiguration == null)
					GetConfigurationCompany();
				else
				{
					bool update = true;
					DateTime funcionando = DateTime.Now;
					// Comparing dates first means a stamp from 23:58 yesterday forces a refresh at
					// 00:03, even though only 5 minutes have passed.
					if (AppData.Current.LastUpdateGetConfiguration.Date == funcionando.Date)
					{
						var diffInMinutes = (funcionando - AppData.Current.LastUpdateGetConfiguration).TotalMinutes;

						// Skips the refresh only when the last fetch was earlier today and at most
						// 10 minutes ago. Example: last fetch 09:55, now 10:03, so the difference
						// is 8 minutes and nothing is fetched. A fetch stamped yesterday, or a
						// stamp later than now (negative difference), always triggers a new fetch.
						if (diffInMinutes > 0 && diffInMinutes <= 10)
							update = false;
					}

					if (update == true)
						GetConfigurationCompany();
				}
			}
		}

		private static DataTemplate EmpresaTemplate => new DataTemplate(CreateEmpresaCell);

		private static ViewCell CreateEmpresaCell()
		{
			Image logo = new Image
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			logo.SetBinding(Image.SourceProperty, "EmpLogoPath");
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
			// The logo row is 200 units tall on phones and 280 on tablets.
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

			StackLayout direccionRow = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 10, 0, 0),
				Children =
				{
					new Image
					{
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
		/// async void: anything thrown by the work started here cannot be caught by the caller.
		/// </summary>
		protected async override void OnAppearing()
		{
			base.OnAppearing();

			// An empty or null stored name shows the placeholder text instead of a blank header.
			if (string.IsNullOrEmpty(AppData.Current.empNombre))
				empNombre.Text = "Sin Empresa";
			else
				empNombre.Text = AppData.Current.empNombre;

			UpdateDataToDB();
		}

		/// <summary>
		/// Runs only when online. Offline, it just reads the visits and writes the log header.
		/// </summary>
		public async void UpdateDataToDB()
		{
			Logger.Log.WriteToLogFileAsString("---------------------------------------------------------------");
			Logger.Log.WriteToLogFileAsString("---------------------------------------------------------------");
			Logger.Log.WriteToLogFileAsString("INICIA LOG page.Home");
			Logger.Log.WriteToLogFileAsString(DateTime.Now.ToLongDateString());
			Logger.Log.WriteToLogFileAsString(DateTime.Now.ToShortTimeString());
			Logger.Log.WriteToLogFileAsString("---------------------------------------------------------------");
			Logger.Log.WriteToLogFileAsString("");

			// A single CtrlVisitas object is reused for every row. Its fields are overwritten
			// before each delete, so it always holds the row currently being processed.
			CtrlVisitas visita = new CtrlVisitas();
			List<CtrlVisitas> BuscarVisitasEmpresa;
			using (VisitasRepository db = new VisitasRepository(AppData.Current.dbPath))
			{
				BuscarVisitasEmpresa = db.FindAll();
			}

			if (Internet.Instance.IsConnected)
			{
				foreach (CtrlVisitas v in BuscarVisitasEmpresa)
				{
					// Rows with srverr 0 and sentPost 1 are uploaded with sending kept as stored.
					// Any other row is uploaded only when sent is 1, and then sending is forced to
					// 0 on the local copy.
					if (v.srverr == 0 && v.sentPost == 1)
					{
						visita.idV = v.idV;
						visita.srv = v.srv;
						visita.lat = v.lat;
						visita.lon = v.lon;
						visita.fechaFin = v.fechaFin;
						visita.fkUsuario = v.fkUsuario;
						visita.fkEmpresa = v.fkEmpresa;
						visita.fkPueId = v.fkPueId;

						visita.srverr = 0;
						visita.sent = v.sent;
						visita.sentPost = 0;
						visita.sending = v.sending;

						ResponsesGetData responseGetToInsert = null;
						using (VisitasRepository db = new VisitasRepository(AppData.Current.dbPath))
						{
							// lat, lon and fechaFin are mapped onto the server's ctrlgenero,
							// ctrlvendido and ctrlbitacora fields. Source 4 and send 0 are fixed
							// for uploads that start from this page.
							ResponsesGetData responseGet = new ResponsesGetData
							{
								id = v.idV,
								ctrldispositivo = v.srv,
								ctrlgenero = visita.lat,
								ctrlvendido = visita.lon,
								ctrlbitacora = visita.fechaFin,
								fkUsuario = visita.fkUsuario,
								fkEmpresa = visita.fkEmpresa,
								fkPuesto = visita.fkPueId,

								source = 4,
								error = 0,
								sent = v.sent,
								send = 0,
								sending = v.sending
							};
							responseGetToInsert = responseGet;
						}


						// The call is awaited inside the loop, so visits go up one at a time in
						// repository order.
						var responseVisita = await WebApi.Instance.GetVisita(responseGetToInsert);
						// The local row is deleted only when the server answers with a non-null
						// response. A null reply keeps the row so a later pass can send it again.
						if (responseVisita != null)
						{
							using (VisitasRepository db = new VisitasRepository(AppData.Current.dbPath))
							{
								db.Delete(visita);
							}

							Logger.Log.WriteToLogFileAsString("Se envía visita a Servidor DESDE PAGE.HOME");
							Logger.Log.WriteToLogFileAsString("Visita envíada:");
							Logger.Log.WriteToLogFileAsString("fkempresa: " + responseVisita.fkEmpresa.ToString());
							Logger.Log.WriteToLogFileAsString("ctrlBitacora: " + responseVisita.ctrlbitacora.ToString());
							Logger.Log.WriteToLogFileAsString("ctrlDispositivo: " + responseVisita.ctrldispositivo.ToString());
							Logger.Log.WriteToLogFileAsString("ctrlvisitagenero: " + responseVisita.ctrlgenero.ToString());
							Logger.Log.WriteToLogFileAsString("ctrvisitavendido: " + responseVisita.ctrlvendido.ToString());
							Logger.Log.WriteToLogFileAsString("fkpuesto: " + responseVisita.fkPuesto.ToString());
							Logger.Log.WriteToLogFileAsString("error: " + responseVisita.error.ToString());
							Logger.Log.WriteToLogFileAsString("fkusuario: " + responseVisita.fkUsuario.ToString());
							Logger.Log.WriteToLogFileAsString("id: " + responseVisita.id.ToString());
							Logger.Log.WriteToLogFileAsString("send: " + responseVisita.send.ToString());
							Logger.Log.WriteToLogFileAsString("sending: " + responseVisita.sending.ToString());
							Logger.Log.WriteToLogFileAsString("sent: " + responseVisita.sent.ToString());
							Logger.Log.WriteToLogFileAsString("source: " + responseVisita.source.ToString());
						}
						else
						{
							Logger.Log.WriteToLogFileAsString("respuesta vacía de Servicio");
						}
					}
					else
					{
						if (v.sent == 1)
						{
							visita.idV = v.idV;
							visita.srv = v.srv;
							visita.lat = v.lat;
							visita.lon = v.lon;
							visita.fechaFin = v.fechaFin;
							visita.fkUsuario = v.fkUsuario;
							visita.fkEmpresa = v.fkEmpresa;
							visita.fkPueId = v.fkPueId;

							visita.srverr = 0;
							visita.sent = v.sent;
							visita.sentPost = 0;
							visita.sending = 0;

							ResponsesGetData responseGetToInsert = null;
							using (VisitasRepository db = new VisitasRepository(AppData.Current.dbPath))
							{
								ResponsesGetData responseGet = new ResponsesGetData
								{
									id = v.idV,
									ctrldispositivo = v.srv,
									ctrlgenero = visita.lat,
									ctrlvendido = visita.lon,
									ctrlbitacora = visita.fechaFin,
									fkUsuario = visita.fkUsuario,
									fkEmpresa = visita.fkEmpresa,
									fkPuesto = visita.fkPueId,

									source = 4,
									error = 0,
									sent = v.sent,
									send = 0,
									sending = v.sending
								};
								responseGetToInsert = responseGet;
							}


							var responseVisita = await WebApi.Instance.GetVisita(responseGetToInsert);
							if (responseVisita != null)
							{
								using (VisitasRepository db = new VisitasRepository(AppData.Current.dbPath))
								{
									db.Delete(visita);
								}

								Logger.Log.WriteToLogFileAsString("Se envía visita a Servidor DESDE PAGE.HOME");
								Logger.Log.WriteToLogFileAsString("Visita envíada:");
								Logger.Log.WriteToLogFileAsString("fkempresa: " + responseVisita.fkEmpresa.ToString());
								Logger.Log.WriteToLogFileAsString("ctrlBitacora: " + responseVisita.ctrlbitacora.ToString());
								Logger.Log.WriteToLogFileAsString("ctrlDispositivo: " + responseVisita.ctrldispositivo.ToString());
								Logger.Log.WriteToLogFileAsString("ctrlvisitagenero: " + responseVisita.ctrlgenero.ToString());
								Logger.Log.WriteToLogFileAsString("ctrvisitavendido: " + responseVisita.ctrlvendido.ToString());
								Logger.Log.WriteToLogFileAsString("fkpuesto: " + responseVisita.fkPuesto.ToString());
								Logger.Log.WriteToLogFileAsString("error: " + responseVisita.error.ToString());
								Logger.Log.WriteToLogFileAsString("fkusuario: " + responseVisita.fkUsuario.ToString());
								Logger.Log.WriteToLogFileAsString("id: " + responseVisita.id.ToString());
								Logger.Log.WriteToLogFileAsString("send: " + responseVisita.send.ToString());
								Logger.Log.WriteToLogFileAsString("sending: " + responseVisita.sending.ToString());
								Logger.Log.WriteToLogFileAsString("sent: " + responseVisita.sent.ToString());
								Logger.Log.WriteToLogFileAsString("source: " + responseVisita.source.ToString());
							}
							else
							{
								Logger.Log.WriteToLogFileAsString("respuesta vacía de Servicio");
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Fetches the company configuration for the stored email, then that company's position
		/// list. It copies both into AppData and then uploads stored visits. Any failure is shown
		/// as an alert with the exception message.
		/// </summary>
		public async void GetConfigurationCompany()
		{
			try
			{
				ResponseEmp responseEmp = await WebApi.Instance.GetConfigClient(AppData.Current.email);
				// The timestamp is written right after the company call returns and before the
				// position list is fetched. If that second call or the indexing below throws, the
				// ten-minute window still blocks a retry.
				AppData.Current.LastUpdateGetConfiguration = DateTime.Now;
				
				ResponseListPuestos responseListPuestos = await ConfigurationAsyncDataService.Instance.GetListPuestosEmp(
					AppData.Current.token,
					responseEmp.Recordset[0].empid);

				// Assumes the response has at least one record. An empty Recordset throws here and
				// ends up in the catch alert.
				responseEmp.Recordset[0].MyListPuestos = responseListPuestos.AsyncDataPuestos;

				GetAsyncData(responseEmp);
				// Uploads stored visits again after the settings load. OnAppearing also starts an
				// upload, so two passes can run over the same stored rows at the same time.
				UpdateDataToDB();
			}
			catch (Exception ex)
			{
				// Goes through the static Instance, which the constructor sets to the most
				// recently created Home.
				Instance.DisplayAlert(
					"¡A ocurrido un error, por favor intenta más tarde!",
					ex.Message,
					"Ok");
			}
		}

		/// <summary>
		/// Copies the first record of the response into app-wide settings, overwriting whatever the
		/// previous company values were.
		/// </summary>
		public void GetAsyncData(ResponseEmp responseEmp)
		{
			AppData.Current.empId = responseEmp.Recordset[0].empid;

			AppData.Current.empNombre = responseEmp.Recordset[0].empnombre;
			AppData.Current.empusrId = responseEmp.Recordset[0].empusrid;
			AppData.Current.email = responseEmp.Recordset[0].email;
			AppData.Current.empTelefono = responseEmp.Recordset[0].empTelefono;
			AppData.Current.empZipCode = responseEmp.Recordset[0].empZipCode;
			AppData.Current.empDireccion = responseEmp.Recordset[0].empDireccion;
			AppData.Current.empLogoPath = responseEmp.Recordset[0].empLogoPath;
			AppData.Current.responsable = responseEmp.Recordset[0].responsable;
			AppData.Current.timeOut = responseEmp.Recordset[0].empTimeOut;
			AppData.Current.extGPS = responseEmp.Recordset[0].empGPSInterval;
			AppData.Current.extSend = responseEmp.Recordset[0].empDataSendInterval;
			AppData.Current.intCont = responseEmp.Recordset[0].empContGpsInterval;
			AppData.Current.MyListPuestos = responseEmp.Recordset[0].MyListPuestos;

			// Each validation flag maps 0 to false and every other value, negative ones included,
			// to true.
			if (responseEmp.Recordset[0].empMailValidacion == 0)
				AppData.Current.sw1 = false;
			else
				AppData.Current.sw1 = true;
			
			if (responseEmp.Recordset[0].empGeoCercaValidacion == 0)
				AppData.Current.sw2 = false;
			else
				AppData.Current.sw2 = true;

			if (responseEmp.Recordset[0].empPlaneacionValidacion == 0)
				AppData.Current.sw3 = false;
			else
				AppData.Current.sw3 = true;

			if (responseEmp.Recordset[0].empFacturacionValidacion == 0)
				AppData.Current.sw4 = false;
			else
				AppData.Current.sw4 = true;
		}

		protected override async void OnDisappearing()
		{
			base.OnDisappearing();
		}

		/// <summary>
		/// Shows the bundled image when there is no logo path. A remote logo is loaded only if the
		/// path contains "png". Caching is turned off, so the logo is downloaded again every time
		/// it is shown.
		/// </summary>
		public async void Back()
		{
			if (string.IsNullOrEmpty(AppData.Current.empLogoPath))
				imgEmpresa.Source = "dl.png";
			else
			{
				if (AppData.Current.empLogoPath.Contains("png"))
				{
					string uri = "https://logos.example/" + AppData.Current.empLogoPath;
					imgEmpresa.Source = new UriImageSource
					{
						Uri = new Uri(uri),
						CachingEnabled = false
					};
				}
				else
					imgEmpresa.Source = "dl.png";
			}
		}

		public static void SendCampana(object sender, EventArgs e)
		{
			Page resultPage = null;
			resultPage = new Campanas.General(true);
		}
	}
}
