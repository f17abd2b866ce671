/*
 * Filters the client's documents shown on this page by the choice made in a picker. The
 * constructor fills the picker with label/value pairs and subscribes to its property changes. Each
 * selected value becomes a subset of the view model's AllDocuments, and that subset replaces the
 * contents of DisplayedDocuments on the main thread. Showing the view resets the choice to "all"
 * and filters again on a background task. The handler is removed when the page disappears.
 */
using Plainer.Maui.Controls;
using PeltaVex.Components.DataTemplatesSelectors;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Models.DataSource;
using PeltaVex.Core.Services;
using PeltaVex.Infrastructure;
using PeltaVex.Infrastructure.Services;
using PeltaVex.Navigation;
using PeltaVex.Pages.Base;
using PeltaVex.Pages.Maitre.Ajouter_ClientPageVM;
using System.ComponentModel;

namespace PeltaVex.Pages;

public partial class ClientOverviewPage : TallevioContentPage

{
	public ClientOverviewPage()
	{
        InitializeComponent();
        
        // Initialiser le ComboBox pour le filtrage
        InitializeDocumentTypeFilter();
        
        // Écouter les changements pour filtrer les documents
        DocumentTypeFilter.PropertyChanged += OnFilterChanged;
    }
    
    public override void OnShowView(bool isInitial)
    {
        base.OnShowView(isInitial);
        
        // Réinitialiser les filtres pour afficher tous les documents (seulement lors de la navigation Shell)
        if (DocumentTypeFilter != null)
        {
            // Detaching before setting the value keeps OnFilterChanged from running a second
            // filter pass next to the explicit one below. Re-attaching also restores the handler
            // removed in OnDisappearing.
            DocumentTypeFilter.PropertyChanged -= OnFilterChanged;
            DocumentTypeFilter.SelectedValue = "all";
            DocumentTypeFilter.PropertyChanged += OnFilterChanged;
            
            // Appliquer le filtre avec Task.Run et MainThread
            Task.Run(() => ApplyDocumentFilter("all"));
        }
    }

    private void InitializeDocumentTypeFilter()
    {
        // Without the picker there is nothing to fill, so its items and default value are left
        // unset.
        if (DocumentTypeFilter == null) return;
        
        // Définir les valeurs du Picker
        DocumentTypeFilter.Items = new List<(string, string)>
        {
            ("Tous les documents", "all"),
            ("Documents téléchargés", "downloaded"),
            ("Non téléchargés", "not_downloaded"),
            ("Formulaires", "formulaire"),
            ("Plans", "plan"),
            ("Chèques déposés", "cheque_depose"),
            ("Images", "image"),
            ("Documents", "document"),
            ("Chantiers", "chantier"),
            ("Photos", "photo"),
            ("Factures clients", "facture_client"),
            ("Factures fournisseurs", "facture_fournisseur"),
            ("Demandes financement", "demande_financement"),
            ("Documents sociaux", "document_social"),
            ("Entreprise", "entreprise"),
            ("Expertises", "expertise")
        };
        
        // Définir la valeur par défaut
        DocumentTypeFilter.SelectedValue = "all";
    }

    private void OnFilterChanged(object sender, PropertyChangedEventArgs e)
    {
        // Other picker property changes are ignored, and an empty or null selected value triggers
        // no filtering.
        if (e.PropertyName == nameof(DocumentTypeFilter.SelectedValue))
        {
            var selectedFilter = DocumentTypeFilter.SelectedValue;
            if (!string.IsNullOrEmpty(selectedFilter))
            {
                ApplyDocumentFilter(selectedFilter);
            }
        }
    }

    private void ApplyDocumentFilter(string filterType)
    {
        // Without a ClientOverviewPageVM as binding context there are no lists to read or update,
        // so the call does nothing.
        if (BindingContext is not ClientOverviewPageVM vm) return;
        
        var allDocuments = vm.AllDocuments;
        List<Document> filteredDocuments;
        
        // "downloaded" and "not_downloaded" test IsDownloaded, and "all" copies every document.
        // Any other value must match DocumentType exactly, so "plan" keeps only documents whose
        // type is "plan".
        switch (filterType)
        {
            case "downloaded":
                filteredDocuments = allDocuments.Where(d => d.IsDownloaded).ToList();
                break;
            case "not_downloaded":
                filteredDocuments = allDocuments.Where(d => !d.IsDownloaded).ToList();
                break;
            case "all":
                filteredDocuments = allDocuments.ToList();
                break;
            default:
                filteredDocuments = allDocuments.Where(d => d.DocumentType == filterType).ToList();
                break;
        }

        // Mettre à jour les documents affichés sur le MainThread
        this.InvokeOnMainThread(() =>
        {
            // The list is built on the caller's thread, which is a background task when called
            // from OnShowView. The bound collection is cleared and refilled only inside this
            // main-thread callback, so the same instance is kept.
            vm.DisplayedDocuments.Clear();
            foreach (var doc in filteredDocuments)
            {
                vm.DisplayedDocuments.Add(doc);
            }
        });
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Without this, the picker would keep calling OnFilterChanged on a page that is no longer
        // visible.
        DocumentTypeFilter.PropertyChanged -= OnFilterChanged;
    }
}
