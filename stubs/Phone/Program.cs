// Phone stand-in: what the phone does when the app is launched. It creates the app through the client's
// ApplicationFactory, starts it, keeps the main loop running and prints the page on screen each time it changes.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "bellabex-phone");
            if (args.Length > 1)
            {
                Shared.WebApi.Base.WebApiClient.DefaultServiceURL = args[1];
            }

            Platform.Init(dataFolder);
            Platform.PageChanged += page => Console.WriteLine("page: " + page?.GetType().FullName + " \"" + page?.Title + "\"");
            Platform.DialogShown += dialog => Console.WriteLine("dialog: " + dialog.Title + ": " + dialog.Message);
            Platform.LoadApplication(() => new BELLABEX.ApplicationFactory().Create());
            Platform.Quit.Wait();
            return 0;
        }
    }
}
