/*
 * Binds the main settings window to the stored configuration, the graph manager's account cache,
 * the registry MAPI registration and the license flag. Each settable option writes straight into
 * the config data, saves it at once and raises a change notification with an empty name, so every
 * binding refreshes and the paired radio-style flags stay consistent. Commands wrap login, logout,
 * registration and activation, and their enabled state is queried again from the cache, registry
 * and license after each action. Messages build up in an append-only log text, and errors go
 * either to that log or to the view's error callback.
 */
using briveZa.Helper;
using briveZa.Properties;
using talnoTo;
using talnoTo.Types;
using dordaVik;
using System;
using System.Windows.Input;
using Windows.Foundation.Metadata;

namespace briveZa.ViewModels
{
    public class MainWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// Loaded once in the constructor; every option property reads and writes its Data
        /// directly.
        /// </summary>
        private Config _Config;

        /// <summary>
        /// Replaced by a fresh instance on each login refresh, and the command predicates always
        /// query the current one.
        /// </summary>
        private GraphManager _GraphMan;

        private string _logText = "";

        /// <summary>
        /// Last activation state already written to the log; null until the first read, which
        /// forces exactly one message on that read.
        /// </summary>
        private bool? _LastActivationStatus = null;

        public string LoginStatusText { get; private set; }

        public bool UseAnyAccount
        {
            get => this._Config.Data.LoginOption == LoginOption.AnyAccount;
            set
            {
                // Only true is acted on: a radio button being unchecked sends false, and the newly
                // checked option's setter records the choice instead.
                if (value)
                {
                    this._Config.Data.LoginOption = LoginOption.AnyAccount;
                    this._Config.SaveConfig();
                    // An empty property name tells bindings that every property changed, so the
                    // opposite option and the combined flags below update too.
                    this.NotifyPropertyChanged("");
                }
            }
        }

        public bool UseSignedInWindowsAccount
        {
            get => this._Config.Data.LoginOption == LoginOption.SignedInWindowsAccount;
            set
            {
                if (value)
                {
                    this._Config.Data.LoginOption = LoginOption.SignedInWindowsAccount;
                    this._Config.SaveConfig();
                    this.NotifyPropertyChanged("");
                }
            }
        }

        public bool SendOptionDraft
        {
            get
            {
                return this._Config.Data.SendOption == SendOption.OpenDraft;
            }

            set
            {
                if (value)
                {
                    this._Config.Data.SendOption = SendOption.OpenDraft;
                    this._Config.SaveConfig();
                    this.NotifyPropertyChanged("");
                }
            }
        }

        public bool SendOptionInstant
        {
            get
            {
                return this._Config.Data.SendOption == SendOption.Instant;
            }

            set
            {
                if (value)
                {
                    this._Config.Data.SendOption = SendOption.Instant;
                    this._Config.SaveConfig();
                    this.NotifyPropertyChanged("");
                }
            }
        }

        public bool SendOptionDelayed
        {
            get
            {
                return this._Config.Data.SendOption == SendOption.InstandDelayed;
            }

            set
            {
                if (value)
                {
                    this._Config.Data.SendOption = SendOption.InstandDelayed;
                    this._Config.SaveConfig();
                    this.NotifyPropertyChanged("");
                }
            }
        }

        public bool SendOptionDelayedClockTime
        {
            get
            {
                return this._Config.Data.DelayOption == DelayOption.ClockTime;
            }

            set
            {
                if (value)
                {
                    this._Config.Data.DelayOption = DelayOption.ClockTime;
                    this._Config.SaveConfig();
                    this.NotifyPropertyChanged("");
                }
            }
        }

        public bool SendOptionDelayedTimeSpan
        {
            get
            {
                return this._Config.Data.DelayOption == DelayOption.TimeSpan;
            }

            set
            {
                if (value)
                {
                    this._Config.Data.DelayOption = DelayOption.TimeSpan;
                    this._Config.SaveConfig();
                    this.NotifyPropertyChanged("");
                }
            }
        }

        /// <summary>
        /// Has no setter and raises no notification of its own; it is refreshed by the empty-name
        /// notifications of the option setters it depends on.
        /// </summary>
        public bool SendOptionDelayedAndSendOptionDelayedClockTime
        { get => SendOptionDelayed && SendOptionDelayedClockTime; }

        public bool SendOptionDelayedAndSendOptionDelayedTimeSpan
        { get => SendOptionDelayed && SendOptionDelayedTimeSpan; }

        public DateTime SendDelayedClockTime
        {
            get => this._Config.Data.SendDelayedClockTime;
            set
            {
                // Unlike the option flags, every assigned value is stored and saved, even a
                // repeated one.
                this._Config.Data.SendDelayedClockTime = value;
                this._Config.SaveConfig();
                this.NotifyPropertyChanged("");
            }
        }

        public int SendDelayedHour
        {
            get => this._Config.Data.SendDelayedHour;
            set
            {
                this._Config.Data.SendDelayedHour = value;
                this._Config.SaveConfig();
                this.NotifyPropertyChanged("");
            }
        }

        public int SendDelayedMinutes
        {
            get => this._Config.Data.SendDelayedMinutes;
            set
            {
                this._Config.Data.SendDelayedMinutes = value;
                this._Config.SaveConfig();
                this.NotifyPropertyChanged("");
            }
        }

        public bool UseCustomFromAddress
        {
            get => this._Config.Data.UseCustomFromAddress;
            set
            {
                this._Config.Data.UseCustomFromAddress = value;
                this._Config.SaveConfig();
                this.NotifyPropertyChanged("");
            }
        }

        public string FromAdress
        {
            get => this._Config.Data.FromAdress;
            set
            {
                this._Config.Data.FromAdress = value;
                this._Config.SaveConfig();
                this.NotifyPropertyChanged("");
            }
        }

        /// <summary>
        /// Assigning appends rather than replaces: setting "A" then "B" gives "A", newline, "B",
        /// newline, and the getter returns the whole text.
        /// </summary>
        public string LogText
        {
            get => this._logText;
            set
            {
                this._logText += value;
                this._logText += Environment.NewLine;
                this.NotifyPropertyChanged(nameof(this.LogText));
            }
        }

        public bool IsMapiDllRegistered
        {
            get
            {
                // True if the current user's or the machine's default mail client value under
                // Clients\Mail names this handler, compared without case; the registry is read on
                // every evaluation.
                return RegistryHelper.CheckMAPIDllForUserIsRegistered() || RegistryHelper.CheckMAPIDllForMachineIsRegistered();
            }
        }

        public bool IsProductActivated
        {
            get
            {
                var isActivated = Data.BELSAVELMapiLicense.Instance.IsActivated;
                // On the first read the stored state is set to the opposite of the current one, so
                // the comparison differs; e.g. false stores true, logs the not-activated message,
                // then stores false, and later reads log nothing until the flag changes.
                if (_LastActivationStatus == null)
                    _LastActivationStatus = !isActivated;
                if (_LastActivationStatus != isActivated)
                {
                    if (isActivated == true)
                    {
                        this.LogText = String.Format(Strings.Produkt_ist_aktiviert);
                    }
                    else
                    {
                        // The newline fills the {0} placeholder, splitting the message over two
                        // lines.
                        this.LogText = String.Format(Strings.Produkt_ist_nicht_aktivert_0_Klicken_Sie_auf__Produkt_aktivieren_, Environment.NewLine);
                    }
                    _LastActivationStatus = isActivated;
                }
                return isActivated;
            }
        }

        public bool HasNoAccountInCache
        {
            // Blocks the calling thread on the async cache query, and runs on every binding read.
            get => !_GraphMan.HasAccountInCacheAsync().GetAwaiter().GetResult();
        }

        public bool SupportsWAM
        {
            get
            {
                // Any exception from the check counts as no support.
                try
                {
                    return _SupportsWAM();
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Kept out of line so the Windows runtime types are resolved only when this method runs,
        /// inside the try block of SupportsWAM.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool _SupportsWAM()
        {
            // Support is judged by whether the token request type has the named method.
            return Windows.Foundation.Metadata.ApiInformation.IsMethodPresent("Windows.Security.Authentication.Web.Core.WebTokenRequest", "put_CorrelationId");
        }

        public bool HasNoAccountInCacheAndSupportsWAM { get => HasNoAccountInCache && SupportsWAM; }

        public ICommand RefreshLoginCommand { get; set; }
        public ICommand LogoutCommand { get; set; }
        public ICommand RegisterUserMapiDllCommand { get; set; }
        public ICommand ActivateLicenseCommand { get; set; }

        /// <summary>
        /// Invoked with a null check where used, so an unset callback drops the message.
        /// </summary>
        public Action<string> ErrorMessageCallback { get; set; }

        public Action<string> WarningMessageCallback { get; set; }

        public Action<string> InfoMessageCallback { get; set; }

        public Action ActivateLicenseCallBack { get; set; }

        public MainWindowViewModel()
        {
            _Config = new Config();

            // The load callback is empty, so messages from loading are discarded.
            _Config.LoadConfig((s) =>
            {
            });

            _GraphMan = new GraphManager(_Config.Data, new dordaVik.Data.EMailData(dordaVik.Type.EmailDataParserStrictMode.Tolerant));
            // Refresh needs a chosen login option and no cached account, while logout needs a
            // cached account, so at most one of the two is enabled.
            RefreshLoginCommand = new RelayCommand(this.RefreshLogin, () => (UseSignedInWindowsAccount || UseAnyAccount) && !_GraphMan.HasAccountInCacheAsync().GetAwaiter().GetResult());
            LogoutCommand = new RelayCommand(this.Logout, () => _GraphMan.HasAccountInCacheAsync().GetAwaiter().GetResult());
            // Registration needs an unregistered handler and an activated license; reading
            // IsProductActivated here can also append the activation message.
            RegisterUserMapiDllCommand = new RelayCommand(this.RegisterUserMapiDll, () => !IsMapiDllRegistered && IsProductActivated);
            ActivateLicenseCommand = new RelayCommand(this.ActivateLicense, () => true);

            if (IsMapiDllRegistered) this.LogText = string.Format(Strings.MAPI_ist_registriert);
            string name = _GraphMan.GetAccountNameInCacheAsync().GetAwaiter().GetResult();
            if (string.IsNullOrWhiteSpace(name) == false) this.LogText = string.Format(Strings.Benutzer___0___ist_angemeldet, name);

            // Without broker support, AnyAccount is forced; setting the other option to false is
            // ignored by its setter, while setting AnyAccount to true saves the config.
            if (SupportsWAM == false)
            {
                UseSignedInWindowsAccount = false;
                UseAnyAccount = true;
            }
        }

        /// <summary>
        /// async void because it is run from a command; exceptions are caught and passed to the
        /// error callback, as in RefreshLogin.
        /// </summary>
        public async void Logout()
        {
            try
            {
                // Progress messages from the manager are appended to the log, and null becomes an
                // empty line.
                await _GraphMan.RemoveAccountsFromCacheAsync(s => this.LogText = s ?? "");

                // Commands are queried again after the cache changed, so logout disables and
                // refresh enables.
                RaiseCanExecuteChanged();
                this.NotifyPropertyChanged("");
            }
            catch (Exception ex)
            {
                this.ErrorMessageCallback?.Invoke(ex.Message);
            }
        }

        public async void RefreshLogin()
        {
            try
            {
                // A new manager is built from the current config so that a changed login option
                // takes effect for this login.
                _GraphMan = new GraphManager(_Config.Data, new dordaVik.Data.EMailData(dordaVik.Type.EmailDataParserStrictMode.Tolerant));
                await _GraphMan.CheckLoginSafeAsync(s => this.LogText = s ?? "");

                RaiseCanExecuteChanged();
                this.NotifyPropertyChanged("");
            }
            catch (Exception ex)
            {
                this.ErrorMessageCallback?.Invoke(ex.Message);
                return;
            }
        }

        public void RegisterUserMapiDll()
        {
            try
            {
                // Throws if the machine-level handler key is missing; that message goes to the
                // log, not to the error callback.
                RegistryHelper.RegisterMAPIDllForUser();
                RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                this.LogText = ex.Message ?? "";
            }
        }

        public void ActivateLicense()
        {
            try
            {
                // The activation itself is done by the view's callback; nothing happens if none is
                // set.
                this.ActivateLicenseCallBack?.Invoke();
            }
            catch (Exception ex)
            {
                this.LogText = ex.Message ?? "";
            }
        }

        /// <summary>
        /// Casts each command to RelayCommand, so all four must be created as RelayCommand, as the
        /// constructor does.
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            ((RelayCommand)this.RegisterUserMapiDllCommand).RaiseCanExecuteChanged();
            ((RelayCommand)this.RefreshLoginCommand).RaiseCanExecuteChanged();
            ((RelayCommand)this.LogoutCommand).RaiseCanExecuteChanged();

            ((RelayCommand)this.ActivateLicenseCommand).RaiseCanExecuteChanged();
        }
    }
}
