/*
 * Lets the user pick one order type from a type prompt while a new order header is being built.
 * Each prompt item becomes a cell model. App.Customizer supplies the model when it is set and
 * returns one; otherwise a plain model is used. Picking a type records it on the shared
 * HeaderArchitect. The page then moves to an existing header with that customer and type, or lets
 * HeaderCreator continue building. Going back removes the type this prompt added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using Shared.WebApi.Objects;
using Shared.Commands;
using static Shared.Delegates.Delegates;
using Shared.Ordering.Containers;
using Shared.Ordering.Creators;
using Shared.Ordering.Headers.Architects;
using Shared.Ordering.Helpers;

namespace Shared.ViewModels.Creation
{
    public class TypeViewModel : CreationViewModel
    {
        private OnHeaderCreatedDelegate OnHeaderCreated;
        private TypePrompt typePrompt;
        /// <summary>
        /// Displayed cells, bound through Items. The items list below holds all of them, and any
        /// displayed list is at most maximumToShow long.
        /// </summary>
        List<TypeItemViewCellModel> _items = new List<TypeItemViewCellModel>();
        private List<TypeItemViewCellModel> items = new List<TypeItemViewCellModel>();
        private HeaderArchitect architect;

        int maximumToShow = 1000;

        /// <summary>
        /// Shows the first customer chosen so far, falling back to the base text when there is no
        /// architect or no customer.
        /// </summary>
        public override string PrimaryHeaderDisplayString
        {
            get
            {
                if (architect != null)
                    if (architect.Customers.Count > 0)
                        return architect.Customers[0].DisplayName;

                return base.PrimaryHeaderDisplayString;
            }
        }

        public override string SecondaryHeaderDisplayString
        {
            get
            {
                return TypePrompt.Description;
            }
        }        
        public TypePrompt TypePrompt
        {
            get { return typePrompt; }
            set { typePrompt = value; }
        }

        public List<TypeItemViewCellModel> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                this.NotifyPropertyChanged("Items");
            }
        }

        public Command SearchTextChangedCommand { get; set; }
        public TapCommand BackCommand { get; set; }
        public TapCommand TypeTappedCommand { get; set; }
                
        public TypeViewModel(INavigation navigation, HeaderArchitect architect, TypePrompt prompt, OnHeaderCreatedDelegate onHeaderCreated) : base(navigation)
        {
            this.OnHeaderCreated = onHeaderCreated;

            this.architect = architect;
            this.typePrompt = prompt;

            foreach(TypePromptItem item in prompt.Items)
            {
                TypeItemViewCellModel model = null;
                if(App.Customizer != null)
                {
                    model = App.Customizer.GetTypeItemViewCellModel(architect, item);
                }
                if(model == null)
                {
                    model = new TypeItemViewCellModel(item);
                }
                this.items.Add(model);                
            }

            // Set through the field rather than Items, so no change notification is raised while
            // constructing.
            this._items = items.Take(maximumToShow).ToList();

            this.BackCommand = new TapCommand(backMethod, 1000);
            this.SearchTextChangedCommand = new Command(textChangedMethod);
            
            this.TypeTappedCommand = new TapCommand(typeTappedMethod, 1000);

        }
                
        /// <summary>
        /// Null input is ignored. An empty term restores the first maximumToShow cells; any other
        /// term keeps matching cells in prompt order, up to the same cap.
        /// </summary>
        private void textChangedMethod(object obj)
        {
            if (obj == null)
                return;

            string searchTerm = obj as string;
            if (searchTerm == "")
                this.Items = items.Take(maximumToShow).ToList();
            else
            {
                this.Items = items
                    .Where(x => matchesSearchTerm(x, searchTerm))
                    .Take(maximumToShow)
                    .ToList();

            }
            
        }

        
        /// <summary>
        /// Case-insensitive substring test on the description or the abbreviation; for example
        /// "bev" matches an abbreviation "BEV" or a description "Beverages".
        /// </summary>
        private bool matchesSearchTerm(TypeItemViewCellModel item, string term)
        {
            if (item.Description.ToLower().Contains(term.ToLower()))
                return true;

            if (item.Abbrev.ToLower().Contains(term.ToLower()))
                return true;

            return false;
        }

        /// <summary>
        /// A type already recorded for this prompt's key is dropped first, so repeated taps leave
        /// only one type per prompt on the architect.
        /// </summary>
        private void typeTappedMethod(object obj)
        {
            if(obj != null)
            {
                // Remove existing
                removeExistingFromArchitect();

                TypeItemViewCellModel model = obj as TypeItemViewCellModel;
                TypePromptItem typePromptItem = model.Item;
                architect.Types.Add(new Shared.Ordering.Auxiliary.Type(TypePrompt.Key, typePromptItem.Abbrev, typePromptItem.Description, typePromptItem.AllowOnlyOne, null));

                // The prompt is marked completed only for an item without children; otherwise the
                // flag stays false.
                architect.TypePromptCompleted = false;
                if (!typePromptItem.HasChildren)
                {
                    architect.TypePromptCompleted = true;
                }

                // Startups, shortcuts, dashboard items and the parameters flag are reset, so
                // nothing set up for an earlier choice carries over to the new type.
                architect.Startups.Clear();
                architect.Shortcuts.Clear();
                architect.DashboardItems.Clear();

                architect.ParametersCompleted = false;

                // The helper uses the most recently added customer and type, which here is the
                // type just added.
                OrderTypeHelper helper = new OrderTypeHelper(architect.Customers.LastOrDefault(), architect.Types.LastOrDefault(), settings);
                // if there is an existing header with this type, we can just take them to it
                if (helper.UseExisting())
                {
                    helper.Navigate(navigation);
                    return;
                }

                // otherwise create a new header from the information provided
                HeaderCreator creator = new HeaderCreator(navigation, settings, architect, OnHeaderCreated);
                creator.Next();
                return;
            }

        }


        /// <summary>
        /// Undoes this prompt's choice and marks the prompt incomplete before returning to the
        /// previous page.
        /// </summary>
        private void backMethod()
        {
            removeExistingFromArchitect();
            architect.TypePromptCompleted = false;
            navigation.PopAsync(false);
        }

        private void removeExistingFromArchitect()
        {
            architect.Types.RemoveAll(x => x.Key == TypePrompt.Key);
        }
                
    }
}
