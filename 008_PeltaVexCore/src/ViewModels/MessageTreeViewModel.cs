using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Prinonor.MvvmCross.Plugins.NetworkConnection.Interface;
using MvvmCross;
using MvvmCross.Commands;
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.Auth;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Chat with one colleague (_currentComStaff). Incoming messages are marked read locally and on
    /// the server, and sends that fail are stored for a later retry.
    /// </summary>
    public class MessageTreeViewModel : BaseViewModel<MessageTreeViewModelParameter>
    {
        private readonly IProcessDataService _processDataService;
        private readonly INetworkConnection _networkConnection;
        private readonly INetworkDataService _networkDataService;
        private readonly IPushDataService _pushDataService;
        private string _messageText;
        private string _barTitle;

        private ICommand _submitText;

        private int _currentComStaff;
        private int _myStaffId;
        private string _myPassword;
        private string _serverUrl;

        public event PropertyChangedEventHandler PropertyChanged;

        public MessageTreeViewModel(
            IProcessDataService processDataService,
            INetworkConnection networkConnection,
            INetworkDataService networkDataService,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _networkConnection = networkConnection;
            _networkDataService = networkDataService;
            _pushDataService = Mvx.IoCProvider.Resolve<IPushDataService>();
        }

        private ObservableCollection<PushMessage> _pushMessageList = new ObservableCollection<PushMessage>();

        public ObservableCollection<PushMessage> PushMessageList
        {
            get => _pushMessageList;
            set
            {
                _pushMessageList = value;
                RaisePropertyChanged(() => PushMessageList);
            }
        }

        public string MessageText
        {
            get => _messageText;
            set => SetProperty(ref _messageText, value);
        }

        public string BarTitle
        {
            get => _barTitle;
            set => SetProperty(ref _barTitle, value);
        }

        public ICommand SubmitText =>
            _submitText ?? (_submitText = new MvxCommand(DoSubmit));

        public override async void Prepare(MessageTreeViewModelParameter parameter)
        {
            base.Prepare(parameter);
            BarTitle = parameter.Fullname;

            _currentComStaff = parameter.Id;

            var settings = await Mvx.IoCProvider.Resolve<ISettingsService>().GetSettings(true);
            _myStaffId = settings.StaffId;
            _myPassword = _pushDataService.StaffPassword;
            _serverUrl = settings.ServerUrl;
        }

        public void RefreshMessageList()
        {
            PushMessageList.Clear();

            // Each loaded message is marked read, so one server request goes out per message.
            foreach (var pushMessage in ProvideDataServiceInstance.GetMessageListById(_currentComStaff))
            {
                PushMessageList.Add(pushMessage);
                MarkMessagesAsReadByMessageId(pushMessage.MID);
            }
        }

        public void AddMessage(PushMessage pushMessage)
        {
            // Messages from any other staff member are ignored here.
            if (_currentComStaff == pushMessage.SID)
            {
                PushMessageList.Add(pushMessage);
                MarkMessagesAsReadByMessageId(pushMessage.MID);
            }
        }

        private void MarkMessagesAsReadByMessageId(string mid)
        {
            // Captured for the failure callback, which runs after this method has returned.
            var transferMid = mid;
            // Local read state is updated before any network call, so the conversation counts as
            // read even when offline or when the server call fails.
            _processDataService.UpdateStaffSetAsRead(_currentComStaff);
            _processDataService.MarkMessagesFromMessageTreeAsRead(transferMid);

            if (IsConnectedToNetwork())
            {
                var authMarkByMessage = new AuthMarkByMessage
                {
                    user_id = _myStaffId.ToString(),
                    password = _myPassword,
                    mid = mid
                };
                _networkDataService.AuthenticateAndMarkMessagesByMessageId(_serverUrl, authMarkByMessage,
                    MarkByMessageCorrect,
                    (obj => MarkByMessageInCorrect(obj, transferMid)));
            }
            else
            {
                // Offline, the message is flagged as not transferred so the server-side mark can
                // be sent later.
                _processDataService.MarkMessagesFromMessageTreeAsNotTransferedByMessageId(transferMid);
            }
        }

        /// <summary>
        /// Nothing to do on success, because local state was already updated before the request.
        /// </summary>
        private void MarkByMessageCorrect(AuthResponse obj)
        {
        }

        private void MarkByMessageInCorrect(int obj, string transferMid)
        {
            _processDataService.MarkMessagesFromMessageTreeAsNotTransferedByMessageId(transferMid);
        }

        private void DoSubmit()
        {
            var messageTextFiltered = MessageText;
            // The input is cleared at once, even for whitespace-only text, and the text is kept in
            // a local copy for the send.
            MessageText = string.Empty;

            if (!string.IsNullOrWhiteSpace(messageTextFiltered))
            {
                // Shown right away with id "0". It is written to the database only after the
                // server answers, on either path.
                var message = new PushMessage("0",
                    _pushDataService.StaffId,
                    _currentComStaff,
                    GetDate(),
                    messageTextFiltered, 0, 1, 0);

                PushMessageList.Add(message);

                var authSetPush = new AuthSetPush
                {
                    user_id = _myStaffId.ToString(),
                    password = _myPassword,
                    push_to = _currentComStaff.ToString(),
                    visibility = "1",
                    message = messageTextFiltered,
                    command = "0"
                };
                _networkDataService.AuthenticateAndSendPush(_serverUrl, authSetPush,
                    response => PushCorrect(response, message), (obj => PushInCorrect(obj, message)));
                // Runs as soon as the send starts, whatever the server answers.
                _processDataService.UpdateStaffNewDate(_currentComStaff,GetDateFull());
            }
        }

        private void PushCorrect(AuthResponse obj, PushMessage message)
        {
            _processDataService.WriteOwnMessageToDb(message);
            MessageText = string.Empty;
        }

        private void PushInCorrect(int obj, PushMessage message)
        {
            // Only the failure path sets Transfer to 1, which marks the stored message as unsent
            // for a later retry.
            message.Transfer = 1;
            _processDataService.WriteOwnMessageToDb(message);
            MessageText = string.Empty;
        }

        private string GetDate()
        {
            return DateTime.Now.ToString();
        }

        private DateTime GetDateFull()
        {
            return DateTime.Now; 
        }

        private bool IsConnectedToNetwork()
        {
            return _networkConnection.IsConnectedToNetwork() ? true : false;
        }
    }
}
