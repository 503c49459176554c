/*
 * A page that hides its navigation bar and binds to a GroupViewModel built from the architect,
 * title, group list and header-created callback it receives.
 */
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers.Architects;
using Shared.Controls.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using Shared.ViewModels.Creation;
using Shared.Delegates;

namespace Shared.Views.Creation
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupSelectView : MOBIContentPage
	{
		public GroupSelectView(HeaderArchitect architect, 
            string title, 
            List<Group> groups,
            Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated)
		{
			InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

			// Passing this page's Navigation gives the view model the navigation stack this page
			// sits on.
			BindingContext = new GroupViewModel(Navigation, architect, title, groups, onHeaderCreated);
		}
	}
}
