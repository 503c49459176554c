/*
 * Shows a help document for an activation prompt and lets the user acknowledge it. When the
 * prompt's URL ends in "pdf", appearing fetches the file into a local folder and exposes it
 * through DocumentStream. DocumentStream's setter raises the change notification the bound view
 * needs. Next records "Acknowledged" under the prompt's key in newSettings and passes them to the
 * inherited sendSubmission.
 */
using System; 
using System.IO; 

using Xamarin.Forms;

using Shared;
using Shared.Commands;

using System.Threading.Tasks;

using Shared.Legacy.Objects;
using Shared.ServiceInterfaces;
using Shared.Setup;
using Shared.ViewModels.Base; 

namespace Shared.ViewModels.Activation
{ 
  public class ActivationHelpViewModel : ActivationViewModel
  { 
    /* PRIVATE VARIABLES */
    private string url;
    private Stream documentStream; 

    private ActivatePrompt prompt; 

    /* PUBLIC PROPERTIES */
    public Stream DocumentStream 
    {
      get { return documentStream; } 
      set { documentStream = value; NotifyPropertyChanged("DocumentStream"); } 
    }

    public Uri Url
    { 
      // Builds a new Uri on every read; System.Uri throws UriFormatException for text that is not
      // an absolute URI.
      get { return new Uri(url); }
    }

    private IFileSystem FileSystem
    {
      get { return DependencyService.Get<IFileSystem>(); }
    }

    private IDownloader Downloader
    {
      get { return DependencyService.Get<IDownloader>(); }
    }

    /* PUBLIC COMMANDS */
    public TapCommand BackCommand { get; set; }
    public TapCommand NextCommand { get; set; }

    /* PRIVATE VARIABLES */
    private Settings newSettings;
    private bool isLoading = false; 

    public ActivationHelpViewModel(Settings newSettings, ActivatePrompt prompt, INavigation navigation)
      : base(navigation)
    { 
      this.newSettings = newSettings;
      this.prompt = prompt;

      url = prompt.Url; 

      BackCommand = new TapCommand(new Action(backMethod), new Func<Boolean>(backCanExecute), 1000);
      NextCommand = new TapCommand(new Action(nextMethod), new Func<Boolean>(nextCanExecute), 1000);
    }

    public override void ViewAppearing(bool firstApperance)
    { 
      base.ViewAppearing(firstApperance);

      // The suffix test ignores case, so "Guide.PDF" loads, while a URL with a query string after
      // ".pdf" does not.
      if (url.ToLower().EndsWith("pdf"))
      { 
        load();
      }
    }

    private void backMethod()
    { 
      navigation.PopAsync(false);
    }

    private Boolean backCanExecute()
    { 
      return true; 
    }

    private void nextMethod()
    { 
      submit();

    }

    private Boolean nextCanExecute()
    { 
      return true;
    }

    private async void submit()
    { 
      newSettings.User.SetProperty(prompt.Description, prompt.Key, "Acknowledged");
      await sendSubmission(newSettings);
    }

    private async void load()
    { 
      // On devices reporting an SDK below 21 nothing loads and DocumentStream stays null.
      if (DependencyService.Get<IDevice>().SDK < 21)
      { 
        return; 
      }

      isLoading = true; 
      string pdfUrl = url; 
      string file = ""; 
      await Task.Delay(100); 
      string node = Path.GetFileName(pdfUrl); 
      string folder = FileSystem.Path + "/temp/activation"; 
      FileSystem.CreateFolder(folder); 
      // Example: a URL ending ".../docs/guide.pdf" gives
      // <FileSystem.Path>/temp/activation/guide.pdf, so a PDF of the same name is reused on later
      // appearances.
      file = folder + "/" + node;

      if (!FileSystem.FileExists(file))
      { 
        FileSystem.Delete(file); 
      }

      // Downloads only when no local copy exists; exceptions from the wait screen or downloader
      // are swallowed, and the existence check below decides the outcome.
      if (!FileSystem.FileExists(file))
      { 
        try 
        { 
          await ShowWaitScreen("First time loading this PDF, please wait..."); 
          await Task.Delay(100); 
          Downloader.Download(pdfUrl, file); 
        }
        catch (Exception ex)
        { 
        }
      }

      await Task.Delay(100); 

      // If the file is still missing after the short delay, the download counts as failed: the
      // wait screen is hidden, isLoading is cleared and the user is alerted.
      if (!FileSystem.FileExists(file))
      { 
        await HideWaitScreen();
        isLoading = false;
        await DisplayAlert("Failed to Load", "Sorry, but we were unable to retrieve the PDF file.  Please try again later.", "Okay"); 
        return; 
      }

      await ShowWaitScreen("Preparing to display PDF..."); 
      // Assigning DocumentStream notifies the view to render the opened file.
      DocumentStream = fileSystem.GetStream(file);
      isLoading = false;
      await HideWaitScreen();
    }
  }
}
