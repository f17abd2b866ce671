using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using PeltaVex.Core.Localization.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Style.Mop;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class FallProtocolPage : TallevioContentPage
{
    public FallProtocolPage()
    {
        var serviceProvider = ServiceCollectionExtension.ServiceProvider;
        ViewModel = serviceProvider.GetRequiredService<FallProtocolViewModel>();

        BindingContext = ViewModel;

#if IOS || MACCATALYST
        NavigationPage.SetBackButtonTitle(this, "");
#endif
        InitializeComponent();
        Birthdate.Completed += ViewModelSelectedTimeChanged;
    }
    
    private void ViewModelSelectedTimeChanged(object? sender, EventArgs e)
    {
        if ((ViewModel as FallProtocolViewModel)?.CurrentFallProtocol != null)
        {
            (ViewModel as FallProtocolViewModel)!.CurrentFallProtocol!.FallsiteComment = string.IsNullOrEmpty(LabelFallsiteComment.Text) ? 
                AppResources.FallProtocolLabelFallsiteComment: 
                LabelFallsiteComment.Text;

            (ViewModel as FallProtocolViewModel)!.CurrentFallProtocol!.FallartComment = string.IsNullOrEmpty(LabelFallartComment.Text) ? 
                AppResources.FallProtocolLabelFallartComment: 
                LabelFallartComment.Text;
            
            if ((sender as DatePicker)?.Date is { } picked)
                (ViewModel as FallProtocolViewModel)!.SelectedStartDate = (sender as DatePicker)!.Date;
            else if((sender as TimePicker)?.Time is { } timePicked)
                (ViewModel as FallProtocolViewModel)!.SelectedStartTime = 
                    ((TimePicker)sender!).Time;

            if((ViewModel as FallProtocolViewModel)!.SelectedStartDate == default(DateTime) 
                || (ViewModel as FallProtocolViewModel)!.SelectedStartDate == 
                DateTime.Now.AddYears(-18))
                (ViewModel as FallProtocolViewModel)!.SelectedStartDate = 
                    (ViewModel as FallProtocolViewModel)!.MaxSelectedDate;
        }
        return;
    }
    
    private void OnFallsiteCommentControlled(object o, TextChangedEventArgs args)
    {
        LabelFallsiteComment.Text =
            SafeUnescape(
                Regex.Replace(args.NewTextValue.RemoveEmojis().Replace("|","/"),
                "[^a-zA-Z0-9ÀàÁáÂâÃãÄäÇçÈèÉéÊêËëÌìÍíÎîÏïÒòÓóÔôÕõÖöÙùÚúÛûÜüÿłŁŸÑñ" +
                                  "ÅåßÆæŒœÐÞþÝýÞðIiIi!@#$€£%&*()_+-=[]{};':\"\\,.<>?/|^ " +
                                  "]", ""));
        
        var maxLength = 1000;
        while ((LabelFallsiteComment.Text?.Length ?? 0) > maxLength)
        {
            LabelFallsiteComment.Text = LabelFallsiteComment.Text?.Remove((LabelFallsiteComment.Text.Length - 1), 1);
        }

        if ((ViewModel as FallProtocolViewModel)?.CurrentFallProtocol != null &&
            LabelFallsiteComment != null)
        {
            (ViewModel as FallProtocolViewModel)!.CurrentFallProtocol!.FallsiteComment = LabelFallsiteComment.Text;
            Console.WriteLine("Protocol-OnFallsiteCommentControlled: "+(ViewModel as FallProtocolViewModel)!.CurrentFallProtocol!.FallsiteComment);
        }
    }
    
    private void OnFallartCommentControlled(object o, TextChangedEventArgs args)
    {
        LabelFallartComment.Text =
            SafeUnescape(
                Regex.Replace(args.NewTextValue.RemoveEmojis().Replace("|", "/"),
                    "[^a-zA-Z0-9ÀàÁáÂâÃãÄäÇçÈèÉéÊêËëÌìÍíÎîÏïÒòÓóÔôÕõÖöÙùÚúÛûÜüÿłŁŸÑñ" +
                                  "ÅåßÆæŒœÐÞþÝýÞðIiIi!@#$€£%&*()_+-=[]{};':\"\\,.<>?/|^ " +
                                  "]", ""));

        var maxLength = 1000;
        while ((LabelFallartComment.Text?.Length ?? 0) > maxLength)
        {
            LabelFallartComment.Text =
                LabelFallartComment.Text?.Remove((LabelFallartComment.Text.Length - 1), 1);
        }

        if ((ViewModel as FallProtocolViewModel)?.CurrentFallProtocol != null &&
            LabelFallartComment != null)
            (ViewModel as FallProtocolViewModel)!.CurrentFallProtocol!.FallartComment = LabelFallartComment.Text;
    }

    private static string SafeUnescape(string text)
    {
        try
        {
            return Regex.Unescape(text);
        }
        catch (ArgumentException)
        {
            return text;
        }
    }
}
