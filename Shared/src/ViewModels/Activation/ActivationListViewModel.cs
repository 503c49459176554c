/*
 * Shows an activation prompt as a list of choices and submits the tapped choice's Abbrev as the
 * answer. Options is refilled from the prompt's items each time the view appears while shared
 * settings exist. Tapping an item writes its Abbrev under the prompt's key into newSettings and
 * calls the inherited sendSubmission. NextCommand reports that it cannot run, so the answer comes
 * from an item tap.
 */
using System; 
using System.Linq;
using System.Collections.ObjectModel;

using Shared;
using Shared.Commands;

using Xamarin.Forms;

using Shared.Legacy.Objects;
using Shared.Extensions;
using Shared.Setup;
using Shared.Setup.Config;
using Shared.ViewModels.Base; 

namespace Shared.ViewModels.Activation
{ 
  public class ActivationListViewModel : ActivationViewModel
  { 
    /* PRIVATE VARIABLES */
    private ActivatePrompt prompt; 

    /* PUBLIC PROPERTIES */
    public string Message 
    {
      get { return prompt.Description; }
      set { message = value; }
    }

    public ObservableCollection<ActivatePromptItem> Options { get; set; } = new ObservableCollection<ActivatePromptItem>();

    /* PUBLIC COMMANDS */
    public TapCommand ItemTapped { get; set; }
    public TapCommand BackCommand { get; set; }
    public TapCommand NextCommand { get; set; }

    /* PRIVATE VARIABLES */
    private string message; 
    private Settings newSettings;

    public ActivationListViewModel(Settings newSettings, ActivatePrompt prompt, INavigation navigation)
      : base(navigation)
    { 
      this.newSettings = newSettings;
      this.prompt = prompt;

      ItemTapped = new TapCommand(new Action<object>(itemTappedMethod), 1000);

      BackCommand = new TapCommand(new Action(backMethod), new Func<Boolean>(backCanExecute), 1000);
      NextCommand = new TapCommand(new Action(nextMethod), new Func<Boolean>(nextCanExecute), 1000);
    }

    public override void ViewAppearing(bool firstApperance)
    { 
      base.ViewAppearing(firstApperance);

      if (settings != null)
      { 
        // Clearing first keeps repeated appearances from duplicating the entries.
        Options.Clear();
        Options.AddRange(prompt.PromptItems);

        UserProperty prop = settings.User.Properties.FirstOrDefault(x => x.Key == prompt.Key);

        NotifyPropertyChanged("Options");
      }
    }

    private void itemTappedMethod(object obj)
    { 
      // A parameter that is not an ActivatePromptItem leaves item null, and reading Abbrev then
      // throws NullReferenceException.
      ActivatePromptItem item = obj as ActivatePromptItem;
      submit(item.Abbrev); 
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
    }

    private Boolean nextCanExecute()
    { 
      // Returns false, so NextCommand reports that it cannot run; answers are submitted through
      // ItemTapped instead.
      return false;
    }

    private async void submit(string value)
    { 
      newSettings.User.SetProperty(prompt.Description, prompt.Key, value);
      await sendSubmission(newSettings);
    }
  }
}
