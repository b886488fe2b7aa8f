// Stand-in for the phone's platform (what Forms.Init sets up on a device): the platform services,
// the Properties store kept in a file between launches, and the single-thread main loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Belvara.Phone
{
    /// <summary>The main loop: runs every piece of the app's code, one at a time, on one thread.</summary>
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        int operations;

        public int ThreadId { get; set; }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>
        /// Runs queued work until nothing is queued and no async void operation is still running,
        /// unless the user must first answer an alert.
        /// </summary>
        public void RunUntilIdle(Func<bool> waitingForUser)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < deadline)
            {
                if (queue.TryTake(out var work, 20))
                {
                    try
                    {
                        work.Item1(work.Item2);
                    }
                    catch (Exception e)
                    {
                        // On a device an unhandled exception in main-thread work ends the app;
                        // here it is printed and the loop goes on.
                        Console.WriteLine("ERROR: " + e);
                    }
                }
                else
                {
                    var waiting = waitingForUser();
                    if (queue.Count == 0 && (waiting || Volatile.Read(ref operations) <= 0))
                        return;
                }
            }
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly MainLoop loop;

        public PlatformServices(MainLoop loop)
        {
            this.loop = loop;
        }

        public List<Uri> OpenedUris { get; } = new List<Uri>();

        public bool IsInvokeRequired => Thread.CurrentThread.ManagedThreadId != loop.ThreadId;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);

        /// <summary>
        /// Device platforms give Forms a ticker that drives animations; here animation calls such
        /// as FadeTo throw.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException("Sin animaciones en este teléfono");

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Belvara.utils.Functions.ToMd5(input);

        public string GetMD5Hash(string input) => Belvara.utils.Functions.ToMd5(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri)
        {
            OpenedUris.Add(uri);
            Console.WriteLine("ABRIR: " + uri.OriginalString);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }));
        }

        public void QuitApplication()
        {
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
    }

    /// <summary>Application.Properties, kept in a JSON file between launches as a phone keeps them.</summary>
    public class PropertiesStore : IDeserializer
    {
        public static string Path => Environment.GetEnvironmentVariable("BELVARA_DATA")
            ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Belvara", "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            // Unlike the device store, which keeps each value's .NET type, Json.NET gives back a
            // saved int as long and an object as JObject.
            IDictionary<string, object> properties = File.Exists(Path)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(Path))
                : new Dictionary<string, object>();
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
            File.WriteAllText(Path, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Device platforms fill this with their system styles; here it is empty, so Device.Styles
        /// resources find nothing.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
