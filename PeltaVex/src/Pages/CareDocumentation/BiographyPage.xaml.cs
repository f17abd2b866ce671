/*
 * Shows and edits a client's biography in a Shell page whose view is built in code and bound to
 * the BiographyViewModel passed to the constructor. Both the hardware back button and the Shell
 * back button go through a back command rather than simply popping the page. Small helpers pair
 * each input with a caption.
 */
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation
{
    public partial class BiographyPage : TallevioContentPage
    {
        public BiographyPage(BiographyViewModel biographyViewModel)
        {
            InitializeComponent();
            // Opens without a transition animation and hides the tab bar while the page is shown.
            Shell.SetPresentationMode(this, PresentationMode.NotAnimated);
            Shell.SetTabBarIsVisible(this, false);
            ViewModel = biographyViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            // Any other view model type runs nothing here, yet the press is still consumed.
            if (ViewModel is BaseDocumentationViewModel vm)
            {
                vm.BackPressedCommand.Execute(null);
            }

            // Returning true marks the press as handled, so MAUI doesn't pop the page itself.
            return true;
        }

        /// <summary>
        /// The page's view, built in code from the bindings of BiographyPage.Bindings.cs and the section of
        /// BiographyPage.ChildrenAndLifeStorySection.cs: the client, the save button (EditBiographyCommand, enabled by CanEditBiography),
        /// the biography's date, parents, siblings and first child, then the children and life
        /// story. The fields can be changed only with the edit right.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Biography";
            var backButtonBehavior = new BackButtonBehavior();
            backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, BackPressedCommandBinding());
            Shell.SetBackButtonBehavior(this, backButtonBehavior);

            var fullname = new Label();
            fullname.SetBinding(Label.TextProperty, ClientFullnameBinding());
            var idString = new Label();
            idString.SetBinding(Label.TextProperty, ClientIdStringBinding());
            var editButton = new Button { Text = "Save" };
            editButton.SetBinding(Button.CommandProperty, EditBiographyCommandBinding());
            editButton.SetBinding(IsEnabledProperty, CanEditBiographyBinding());

            var fields = new VerticalStackLayout
            {
                Field("Date", DateField(BiographyDateBinding(), MaxBirthDateBinding())),
                Field("Father", TextField(FatherBinding())),
                Field("Father's death", DateField(FatherDeathDateBinding(), MaxFatherDeathDateBinding())),
                Field("Father's profession", TextField(FatherProfessionBinding())),
                Field("Mother", TextField(MotherBinding())),
                Field("Mother's death", DateField(MotherDeathDateBinding(), MaxMotherDeathDateBinding())),
                Field("Mother's profession", TextField(MotherProfessionBinding())),
                Field("Sibling 1", TextField(Sibling1Binding())),
                Field("Sibling 1's death", DateField(Sibling1DeathDateBinding(), MaxSibling1DeathDateBinding())),
                Field("Sibling 2", TextField(Sibling2Binding())),
                Field("Sibling 2's death", DateField(Sibling2DeathDateBinding(), MaxSibling2DeathDateBinding())),
                Field("Sibling 3", TextField(Sibling3Binding())),
                Field("Sibling 3's death", DateField(Sibling3DeathDateBinding(), MaxSibling3DeathDateBinding())),
                Field("Child 1", TextField(Child1Binding())),
                CreateChildrenAndLifeStorySection(),
            };
            fields.SetBinding(IsEnabledProperty, CanEditBiographyBinding());

            Content = new ScrollView
            {
                Content = new VerticalStackLayout { Padding = 10, Spacing = 5, Children = { fullname, idString, editButton, fields } },
            };
        }

        /// <summary>
        /// Puts the caption label above its input.
        /// </summary>
        private static View Field(string title, View field) => new VerticalStackLayout { new Label { Text = title }, field };

        private static Entry TextField(BindingBase text)
        {
            var entry = new Entry();
            entry.SetBinding(Entry.TextProperty, text);
            return entry;
        }

        /// <summary>
        /// The limit is bound before the date, as in BiographyPage.ChildrenAndLifeStorySection.cs, so an incoming date is checked
        /// against the view model's limit.
        /// </summary>
        private static DatePicker DateField(BindingBase date, BindingBase maximumDate)
        {
            var picker = new DatePicker();
            picker.SetBinding(DatePicker.MaximumDateProperty, maximumDate);
            picker.SetBinding(DatePicker.DateProperty, date);
            return picker;
        }
    }
}
