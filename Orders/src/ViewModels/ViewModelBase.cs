/*
 * Shared base for the app's Prism view models. It holds page state (title, modal flag, busy and
 * refresh flags, PageState, page messages) and exposes services that one static Configure call
 * resolves for all instances. It also wraps async work so that a failure becomes an alert, a
 * tracked error and a false or failed result. Navigation initialization stores the parameters,
 * loads page messages and runs OnInitializeAsync through Load, which drives the loader and
 * PageState. When an awaited call fails with a Refit 401, each wrapper tries one silent re-login
 * with stored credentials and reruns the work, or else hands off to the logout helper.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.AppModel;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using UXDivers.Grial;
using Xamarin.Essentials;
using Orders;
using Shared;
using Orders.Api.Data;
using Orders.Services;
using Orders.Services.Settings;
using System.Collections.Generic;

namespace Orders.ViewModels
{
    /// <summary>
    /// Prism calls Initialize or InitializeAsync when a page is created and Destroy when it is
    /// removed. Subclasses override the On* hooks and do not reimplement these interface methods.
    /// </summary>
    public class ViewModelBase : BindableBase, INavigatedAware, IDestructible, IInitialize, IInitializeAsync
    {
        #region AsyncResult

        /// <summary>
        /// Pairs a value with a success flag, so callers can tell a failed call from one that
        /// returned a default value. Fail leaves Result at default(TResult), so read Result only
        /// when Succeeded is true.
        /// </summary>
        protected class AsyncResult<TResult>
        {
            public TResult Result { get; private set; }
            public bool Succeeded { get; private set; }

            public static AsyncResult<TResult> Fail()
            {
                return new AsyncResult<TResult> { Succeeded = false };
            }

            public static AsyncResult<TResult> Ok(TResult result)
            {
                return new AsyncResult<TResult> { Result = result, Succeeded = true };
            }
        }
        #endregion

        #region Variables

        /// <summary>
        /// Secure storage keys for the saved credentials that TryAutoLogin reads. Saving
        /// credentials under other keys would make auto-login always return false.
        /// </summary>
        protected const string UsernameStorageKey = "Username";
        protected const string PasswordStorageKey = "Password";

        /// <summary>
        /// Fallback texts used by ShowErrorMessage whenever a caller passes null for the title,
        /// message or button.
        /// </summary>
        protected const string DefaultErrorTitle = "Something is not right";
        protected const string DefaultErrorMessage = "There was an error getting your data, please try again.";
        protected const string DefaultErrorOkButton = "Ok";

        /// <summary>
        /// Static fields, so every view model instance shares the same services. They stay null
        /// until Configure runs, and any accessor used before that returns null.
        /// </summary>
        private static IDialogServices _DialogServices;
        private static IStorageServices _StorageServices;
        private static ISessionServices _SessionServices;
        private static IFirebaseAnalyticsService _FirebaseAnalyticsService;
        private static Configuration _Configuration;
        private static StoreServices _StoreServices;
        private static LookupServices _LookupServices;
        private static OnboardingServices _OnboardingServices;
        private static AccountServices _AccountServices;
        private static DiscountServices _DiscountServices;
        private static OrderServices _OrderServices;
        private static ContactServices _ContactServices;
        private static TransactionServices _TransactionServices;
        private static SettingsServices _SettingsServices;

        /// <summary>
        /// Holds the alert currently on screen. It starts completed so the first error can show.
        /// ShowErrorMessage opens a new alert only after this one finishes, so a burst of failures
        /// produces a single alert.
        /// </summary>
        private Task _msgErrorTask = Task.CompletedTask;
        /// <summary>
        /// Created only when listenCultureChanges is true. Otherwise OnCultureChanged is never
        /// called for this instance.
        /// </summary>
        private readonly CultureChangeNotifier _notifier;

        private string _title;
        private bool _isModal;
        private bool _isRefreshing;
        private bool _hideBackButton;

        private PageMessage _pageMessage;
        private PageState _pageState;

        /// <summary>
        /// Kept by BeginInitialize so OnRetry can rerun OnInitializeAsync with the same navigation
        /// parameters.
        /// </summary>
        private INavigationParameters _parameters;
        private bool _isBusy;
        private List<MessageData> _pageMessages;
        #endregion


        #region Constructor

        /// <summary>
        /// Builds a view model with no navigation service. NavigationService is then null,
        /// ShowBackOnEmptyPage is false and OnClose does nothing.
        /// </summary>
        public ViewModelBase() : this(null)
        {
        }

        public ViewModelBase(INavigationService navigationService, IEventAggregator eventAggregator = null,
            bool listenCultureChanges = false, bool hideBackButton = false, PageMessage pageMessage = PageMessage.None)
        {
            // Wraps the given service. ShowBackOnEmptyPage casts NavigationService back to
            // NavigationServiceWrapper, and that cast works because of this wrapping.
            NavigationService = navigationService != null ? new NavigationServiceWrapper(navigationService) : null;
            EventAggregator = eventAggregator;

            if (listenCultureChanges)
            {
                _notifier = new CultureChangeNotifier();
                // Forwards each culture change event to the OnCultureChanged hook with the new
                // culture.
                _notifier.CultureChanged += CultureChanged;
            }

            _hideBackButton = hideBackButton;
            // Remembered so InitializeAsync can choose which page messages to load.
            _pageMessage = pageMessage;

            //Commands
            RetryCommand = new XCommand(OnRetry);
            // Each command maps to a private or virtual handler below. RetryCommand reruns the
            // initial load through OnRetry.
            CloseModalCommand = new XCommand(OnClose);
            ClosePageMessageCommand = new XCommand(OnClosePageMessage);
            ViewMorePageMessageCommand = new XCommand(OnViewMorePageMessage);
        }

        #endregion

        #region Properties

        /// <summary>
        /// True only when the back button is not hidden, a navigation service exists and the
        /// wrapper reports that going back is possible.
        /// </summary>
        public bool ShowBackOnEmptyPage => !_hideBackButton
                                           && NavigationService != null
                                           && ((NavigationServiceWrapper)NavigationService).CanGoBack();

        /// <summary>
        /// Load sets this to Normal after a successful load unless it is already Empty. It sets
        /// Error after a non-silent failure. NoDataFound sets Empty.
        /// </summary>
        public PageState PageState
        {
            get => _pageState;
            set => SetProperty(ref _pageState, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsModal
        {
            get => _isModal;
            set => SetProperty(ref _isModal, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// Only ever set by callers. Nothing in this class reads or writes it.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Replaced as a whole list by LoadPageMessages, so bindings see the change through
        /// SetProperty.
        /// </summary>
        public List<MessageData> PageMessages
        {
            get => _pageMessages;
            set => SetProperty(ref _pageMessages, value);
        }

        public ICommand RetryCommand { get; }
        public ICommand CloseModalCommand { get; }
        public ICommand ClosePageMessageCommand { get; }
        public ICommand ViewMorePageMessageCommand { get; }

        #endregion

        #region Protected Properties

        protected INavigationService NavigationService { get; }
        protected IEventAggregator EventAggregator { get; }

        protected IDialogServices DialogServices => _DialogServices;
        protected IStorageServices StorageServices => _StorageServices;
        protected ISessionServices SessionServices => _SessionServices;
        protected IFirebaseAnalyticsService FirebaseAnalyticsService => _FirebaseAnalyticsService;
        protected Configuration Configuration => _Configuration;
        protected StoreServices StoreServices => _StoreServices;
        protected LookupServices LookupServices => _LookupServices;
        protected OnboardingServices OnboardingServices => _OnboardingServices;
        protected AccountServices AccountServices => _AccountServices;
        protected DiscountServices DiscountServices => _DiscountServices;
        protected OrderServices OrderServices => _OrderServices;
        protected ContactServices ContactServices => _ContactServices;
        protected TransactionServices TransactionServices => _TransactionServices;
        protected SettingsServices SettingsServices => _SettingsServices;
        #endregion

        #region Configuration

        /// <summary>
        /// Must run once at startup, before any view model touches a service. A later call replaces
        /// the services for every existing instance, since the fields are static.
        /// </summary>
        public static void Configure(IContainerProvider container)
        {
            _DialogServices = container.Resolve<IDialogServices>();
            _StorageServices = container.Resolve<IStorageServices>();
            _SessionServices = container.Resolve<ISessionServices>();
            _FirebaseAnalyticsService = container.Resolve<IFirebaseAnalyticsService>();
            _Configuration = container.Resolve<Configuration>();
            _StoreServices = container.Resolve<StoreServices>();
            _LookupServices = container.Resolve<LookupServices>();
            _OnboardingServices = container.Resolve<OnboardingServices>();
            _AccountServices = container.Resolve<AccountServices>();
            _DiscountServices = container.Resolve<DiscountServices>();
            _OrderServices = container.Resolve<OrderServices>();
            _ContactServices= container.Resolve<ContactServices>();
            _TransactionServices = container.Resolve<TransactionServices>();
            _SettingsServices = container.Resolve<SettingsServices>();
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// True only when Configure has run and a non-empty user token is stored.
        /// </summary>
        public static bool IsUserSigned() => _StorageServices?.UserToken != null && !string.IsNullOrEmpty(_StorageServices?.UserToken);

        public virtual void OnNavigatedFrom(INavigationParameters parameters) { }

        public virtual void OnNavigatedTo(INavigationParameters parameters) { }


        /// <summary>
        /// Synchronous path. It stores the parameters and calls OnInitialize. Unlike
        /// InitializeAsync, it loads no page messages and shows no loader or error state.
        /// </summary>
        public void Initialize(INavigationParameters parameters)
        {
            BeginInitialize(parameters);

            OnInitialize(parameters);
        }

        /// <summary>
        /// Asynchronous path. It stores the parameters, fills PageMessages, then runs
        /// OnInitializeAsync through Load as a blocking, non-silent load, so the loader, the alert
        /// and PageState all apply.
        /// </summary>
        public Task InitializeAsync(INavigationParameters parameters)
        {
            BeginInitialize(parameters);

            LoadPageMessages(_pageMessage);

            // Uses _parameters, the value BeginInitialize just stored, which is the same object
            // OnRetry passes later.
            return Load(() => OnInitializeAsync(_parameters), true, false);
        }

        public virtual void Destroy()
        {

        }

        #endregion

        #region Protected Methods

        protected virtual void OnCultureChanged(CultureInfo culture) { }

        protected virtual void OnInitialize(INavigationParameters parameters) { }

        protected virtual Task OnInitializeAsync(INavigationParameters parameters)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs loadFunc and returns true on success, false on failure. blocking shows the loader,
        /// but only while work is still running. silent suppresses the alert and the Error state,
        /// though the error is still tracked. isRetry limits auto-login to one attempt per call.
        /// </summary>
        protected async Task<bool> Load(Func<Task> loadFunc, bool blocking, bool silent, bool isRetry = false)
        {
            bool isEmpty = false;
            try
            {
                var task = loadFunc.Invoke();
                // A task that has already completed successfully returns true at once, with no
                // loader and no change to PageState. A faulted one throws here and takes the error
                // path. isEmpty then stops finally from hiding a loader that was never shown.
                if (task.IsCompleted)
                {
                    isEmpty = true;
                    await task;
                    return true;
                }

                // The loader is shown only after loadFunc has returned a task that is still
                // running, so quick synchronous work never flashes it.
                if (blocking)
                {
                    DialogServices.ShowLoader(false);
                }

                await task;
                // Keeps an Empty state that the load may have set through NoDataFound, so a
                // successful but empty result does not turn back into Normal.
                if (PageState != PageState.Empty)
                    PageState = PageState.Normal;

                return true;
            }
            catch (Refit.ApiException ex)
            {
                // A 401 means the session token was rejected. Other status codes go straight to
                // the general error handling below.
                if (ex.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // Tries one re-login with stored credentials. On success, loadFunc is invoked
                    // again with isRetry true, so a second 401 goes on to the logout path.
                    if (!isRetry && await TryAutoLogin())
                        return await Load(loadFunc, blocking, silent, true);

                    // If the logout helper reports true, the method returns false with no alert.
                    // If it reports false, control falls through to the normal error alert.
                    if (await LogoutHelper.Logout(SessionServices, NavigationService, StorageServices, EventAggregator))
                    {
                        return false;
                    }
                }

                // A silent load leaves the page as it was and only records the error below.
                if (!silent)
                {
                    ShowErrorMessage();
                    PageState = PageState.Error;
                }

                CrashesHelper.TrackError(ex);
                return false;
            }
            catch (Exception ex)
            {
                if (!silent)
                {
                    // Non-API failures get a different message text from API failures, which use
                    // DefaultErrorMessage.
                    ShowErrorMessage(DefaultErrorTitle, "There was an error processing your data, please try again.", DefaultErrorOkButton);
                    PageState = PageState.Error;
                }

                CrashesHelper.TrackError(ex);
                return false;
            }
            finally
            {
                // isEmpty is true only when the task had already finished, in which case no loader
                // was shown. Hiding runs only when a loader was actually shown.
                if (!isEmpty && blocking)
                {
                    DialogServices.HideLoader();
                }
            }
        }

        /// <summary>
        /// Like Load but for user actions. It changes no PageState, and the alert texts come from
        /// the caller. showGeneralError false suppresses the alert, but the error is still tracked.
        /// A task that has already finished gets no loader. If it faulted, it is reported without
        /// the 401 re-login handling.
        /// </summary>
        protected async Task<bool> ExecuteBlocking(Func<Task> func, string title = null, string message = null, string okButton = null, bool isRetry = false, bool showGeneralError = true)
        {
            var task = func.Invoke();
            if (task.IsCompleted)
            {
                if (task.IsFaulted)
                {
                    if (showGeneralError)
                        ShowErrorMessage(title, message, okButton);
                    // task.Exception is the AggregateException wrapping the fault, not the inner
                    // exception that the awaited paths track.
                    CrashesHelper.TrackError(task.Exception);
                    return false;
                }

                return true;
            }

            try
            {
                // ShowLoader also clears IsRefreshing, so a pull-to-refresh spinner does not stay
                // visible under the loader.
                ShowLoader();
                await task;
                return true;
            }
            catch (Refit.ApiException ex)
            {
                if (ex.StatusCode == HttpStatusCode.Unauthorized)
                {
                    if (!isRetry && await TryAutoLogin())
                        return await ExecuteBlocking(func, title, message, okButton, true, showGeneralError);

                    if (await LogoutHelper.Logout(SessionServices, NavigationService, StorageServices, EventAggregator))
                    {
                        return false;
                    }
                }

                if (showGeneralError)
                    ShowErrorMessage(title, message, okButton);
                CrashesHelper.TrackError(ex);
                return false;
            }
            catch (Exception ex)
            {
                if (showGeneralError)
                    ShowErrorMessage(title, message, okButton);
                CrashesHelper.TrackError(ex);
                return false;
            }
            finally
            {
                // Awaited in finally, so the result is returned only after the loader is hidden,
                // on success, on failure and after a nested retry.
                await DialogServices.HideLoader();
            }
        }

        /// <summary>
        /// These overloads capture the arguments in a closure and pass isRetry false.
        /// showGeneralError keeps its default of true, so an alert is always shown on failure.
        /// </summary>
        protected Task<bool> ExecuteBlocking<TParam>(Func<TParam, Task> func, TParam p, string title = null, string message = null, string okButton = null)
            => ExecuteBlocking(() => func(p), title, message, okButton, false);

        protected Task<bool> ExecuteBlocking<TParam1, TParam2>(Func<TParam1, TParam2, Task> func, TParam1 p1, TParam2 p2, string title = null, string message = null, string okButton = null)
            => ExecuteBlocking(() => func(p1, p2), title, message, okButton, false);

        protected Task<bool> ExecuteBlocking<TParam1, TParam2, TParam3>(Func<TParam1, TParam2, TParam3, Task> func, TParam1 p1, TParam2 p2, TParam3 p3, string title = null, string message = null, string okButton = null)
            => ExecuteBlocking(() => func(p1, p2, p3), title, message, okButton, false);

        protected Task<bool> ExecuteBlocking<TParam1, TParam2, TParam3, TParam4>(Func<TParam1, TParam2, TParam3, TParam4, Task> func, TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, string title = null, string message = null, string okButton = null)
            => ExecuteBlocking(() => func(p1, p2, p3, p4), title, message, okButton, false);

        protected Task<bool> ExecuteBlocking<TParam1, TParam2, TParam3, TParam4, TParam5>(Func<TParam1, TParam2, TParam3, TParam4, TParam5, Task> func, TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, TParam5 p5, string title = null, string message = null, string okButton = null)
            => ExecuteBlocking(() => func(p1, p2, p3, p4, p5), title, message, okButton, false);


        /// <summary>
        /// Same flow as the non-generic ExecuteBlocking, but it returns the value in an
        /// AsyncResult. There is no showGeneralError option, so every failure shows an alert.
        /// </summary>
        protected async Task<AsyncResult<TResult>> ExecuteBlocking<TResult>(Func<Task<TResult>> func, string title = null, string message = null, string okButton = null, bool isRetry = false)
        {
            var task = func.Invoke();
            if (task.IsCompleted)
            {
                if (task.IsFaulted)
                {
                    ShowErrorMessage(title, message, okButton);
                    CrashesHelper.TrackError(task.Exception);
                    return AsyncResult<TResult>.Fail();
                }

                // A task that finished without fault hands back its value directly, with no loader
                // shown.
                return AsyncResult<TResult>.Ok(task.Result);
            }

            try
            {
                ShowLoader();
                return AsyncResult<TResult>.Ok(await task);
            }
            catch (Refit.ApiException ex)
            {
                if (ex.StatusCode == HttpStatusCode.Unauthorized)
                {
                    if (!isRetry && await TryAutoLogin())
                        return await ExecuteBlocking(func, title, message, okButton, true);

                    if (await LogoutHelper.Logout(SessionServices, NavigationService, StorageServices, EventAggregator))
                    {
                        return AsyncResult<TResult>.Fail();
                    }
                }

                ShowErrorMessage(title, message, okButton);
                CrashesHelper.TrackError(ex);
                return AsyncResult<TResult>.Fail();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(title, message, okButton);
                CrashesHelper.TrackError(ex);
                return AsyncResult<TResult>.Fail();
            }
            finally
            {
                await DialogServices.HideLoader();
            }
        }

        /// <summary>
        /// Argument-binding overloads for the result variant. Each one forwards to the
        /// Func&lt;Task&lt;TResult&gt;&gt; form with isRetry false.
        /// </summary>
        protected Task<AsyncResult<TResult>> ExecuteBlocking<TParam, TResult>(Func<TParam, Task<TResult>> func, TParam p1, string title = null, string message = null, string okButton = null)
            => ExecuteBlocking(() => func(p1), title, message, okButton, false);

        protected Task<AsyncResult<TResult>> ExecuteBlocking<TParam1, TParam2, TResult>(Func<TParam1, TParam2, Task<TResult>> func, TParam1 p1, TParam2 p2, string title = null, string message = null, string okButton = null)
            => ExecuteBlocking(() => func(p1, p2), title, message, okButton, false);

        protected Task<AsyncResult<TResult>> ExecuteBlocking<TParam1, TParam2, TParam3, TResult>(Func<TParam1, TParam2, TParam3, Task<TResult>> func, TParam1 p1, TParam2 p2, TParam3 p3, string title = null, string message = null, string okButton = null)
            => ExecuteBlocking(() => func(p1, p2, p3), title, message, okButton, false);

        protected Task<AsyncResult<TResult>> ExecuteBlocking<TParam1, TParam2, TParam3, TParam4, TResult>(Func<TParam1, TParam2, TParam3, TParam4, Task<TResult>> func, TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, string title = null, string message = null, string okButton = null)
            => ExecuteBlocking(() => func(p1, p2, p3, p4), title, message, okButton, false);

        protected Task<AsyncResult<TResult>> ExecuteBlocking<TParam1, TParam2, TParam3, TParam4, TParam5, TResult>(Func<TParam1, TParam2, TParam3, TParam4, TParam5, Task<TResult>> func, TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, TParam5 p5, string title = null, string message = null, string okButton = null)
            => ExecuteBlocking(() => func(p1, p2, p3, p4, p5), title, message, okButton, false);


        /// <summary>
        /// Same error and 401 handling as ExecuteBlocking, but with no loader, so the user can keep
        /// using the page. On the already-faulted path the alert uses the default texts and ignores
        /// title, message and okButton.
        /// </summary>
        protected async Task<bool> ExecuteBackground(Func<Task> func, string title = null, string message = null, string okButton = null, bool isRetry = false, bool showGeneralError = true)
        {
            var task = func.Invoke();
            if (task.IsCompleted)
            {
                if (task.IsFaulted)
                {
                    if (showGeneralError)
                        ShowErrorMessage();
                    CrashesHelper.TrackError(task.Exception);
                    return false;
                }

                return true;
            }

            try
            {
                await task;
                return true;
            }
            catch (Refit.ApiException ex)
            {
                if (ex.StatusCode == HttpStatusCode.Unauthorized)
                {
                    if (!isRetry && await TryAutoLogin())
                        return await ExecuteBackground(func, title, message, okButton, true, showGeneralError);

                    if (await LogoutHelper.Logout(SessionServices, NavigationService, StorageServices, EventAggregator))
                    {
                        return false;
                    }
                }

                if (showGeneralError)
                    ShowErrorMessage(title, message, okButton);
                CrashesHelper.TrackError(ex);
                return false;
            }
            catch (Exception ex)
            {
                if (showGeneralError)
                    ShowErrorMessage(title, message, okButton);
                CrashesHelper.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Background version of the result wrapper. There is no loader and no showGeneralError
        /// option, so every failure shows an alert, with the caller's texts falling back to the
        /// defaults.
        /// </summary>
        protected async Task<AsyncResult<TResult>> ExecuteBackground<TResult>(Func<Task<TResult>> func, string title = null, string message = null, string okButton = null, bool isRetry = false)
        {
            var task = func.Invoke();
            if (task.IsCompleted)
            {
                if (task.IsFaulted)
                {
                    ShowErrorMessage(title, message, okButton);
                    CrashesHelper.TrackError(task.Exception);
                    return AsyncResult<TResult>.Fail();
                }

                return AsyncResult<TResult>.Ok(task.Result);
            }

            try
            {
                // Wraps the awaited value as a success. Any exception from the await goes to the
                // catch blocks below.
                return AsyncResult<TResult>.Ok(await task);
            }
            catch (Refit.ApiException ex)
            {
                if (ex.StatusCode == HttpStatusCode.Unauthorized)
                {
                    if (!isRetry && await TryAutoLogin())
                        return await ExecuteBackground(func, title, message, okButton, true);

                    if (await LogoutHelper.Logout(SessionServices, NavigationService, StorageServices, EventAggregator))
                    {
                        return AsyncResult<TResult>.Fail();
                    }
                }

                ShowErrorMessage(title, message, okButton);
                CrashesHelper.TrackError(ex);
                return AsyncResult<TResult>.Fail();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(title, message, okButton);
                CrashesHelper.TrackError(ex);
                return AsyncResult<TResult>.Fail();
            }
        }

        /// <summary>
        /// Argument-binding overloads that forward to the Func&lt;Task&lt;TResult&gt;&gt; form with
        /// isRetry false.
        /// </summary>
        protected Task<AsyncResult<TResult>> ExecuteBackground<TParam, TResult>(Func<TParam, Task<TResult>> func, TParam p1, string title = null, string message = null, string okButton = null)
            => ExecuteBackground(() => func(p1), title, message, okButton, false);

        protected Task<AsyncResult<TResult>> ExecuteBackground<TParam1, TParam2, TResult>(Func<TParam1, TParam2, Task<TResult>> func, TParam1 p1, TParam2 p2, string title = null, string message = null, string okButton = null)
            => ExecuteBackground(() => func(p1, p2), title, message, okButton, false);

        protected Task<AsyncResult<TResult>> ExecuteBackground<TParam1, TParam2, TParam3, TResult>(Func<TParam1, TParam2, TParam3, Task<TResult>> func, TParam1 p1, TParam2 p2, TParam3 p3, string title = null, string message = null, string okButton = null)
            => ExecuteBackground(() => func(p1, p2, p3), title, message, okButton, false);

        protected Task<AsyncResult<TResult>> ExecuteBackground<TParam1, TParam2, TParam3, TParam4, TResult>(Func<TParam1, TParam2, TParam3, TParam4, Task<TResult>> func, TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, string title = null, string message = null, string okButton = null)
            => ExecuteBackground(() => func(p1, p2, p3, p4), title, message, okButton, false);

        /// <summary>
        /// Bound to RetryCommand. It repeats the initial blocking load with the stored parameters
        /// and discards the returned task through Forget. PageMessages are not reloaded.
        /// </summary>
        protected virtual void OnRetry() => Load(() => OnInitializeAsync(_parameters), true, false).Forget();

        /// <summary>
        /// Call this during a load to show the empty state. Load leaves Empty in place instead of
        /// switching to Normal.
        /// </summary>
        protected void NoDataFound() => PageState = PageState.Empty;

        protected void LoadPageMessages(PageMessage pageMessage)
        {
            // Passes the message kind, the session's message list and the latest store's location
            // guid to the helper. The guid is null when no latest store is stored.
            PageMessages = Services.Settings.PageMessageHelper.GetPageMessages(pageMessage, SessionServices.GetPageMessages(), StorageServices.LatestStore?.LocationGuid);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads saved credentials and logs in again. It returns false if either credential is
        /// missing, if the login response has a non-empty Message, or if anything throws. On
        /// success it overwrites the stored token, user guid, id and user data before returning
        /// true, and the caller then reruns its work.
        /// </summary>
        protected async Task<bool> TryAutoLogin()
        {
            try
            {
                var username = await SecureStorage.GetAsync(UsernameStorageKey);
                var password = await SecureStorage.GetAsync(PasswordStorageKey);

                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                    return false;

                var result = await OnboardingServices.Login(username, password);

                // A non-empty Message is treated as a failed login, and nothing in storage is
                // changed.
                if (!string.IsNullOrEmpty(result.Message))
                    return false;

                // Each field comes from result.Data, which is read only after an empty Message.
                // The writes happen in this order before the user data object is built.
                StorageServices.UserToken = result.Data.Token;
                StorageServices.UserGuid = result.Data.Guid;
                StorageServices.UserId = result.Data.Id;
                StorageServices.UserData = new UserData()
                {
                    Email = result.Data.Email,
                    MobilePhone = result.Data.MobilePhone,
                    FirstName = result.Data.FirstName,
                    LastName = result.Data.LastName,
                    UserName = result.Data.Username,
                    OtherPhone = result.Data.OtherPhone,
                    SendEmailNews = result.Data.SendEmailNews,
                    SendSmsNews = result.Data.SendSmsNews
                };
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Records the closed message through the helper with the session's message list, then
        /// marks the item closed so the view can hide it. Parameters of any other type are ignored.
        /// </summary>
        private void OnClosePageMessage(object param)
        {
            if (param is MessageData messageData)
            {
                PageMessageHelper.ClosePageMessage(messageData, SessionServices.GetPageMessages());
                messageData.Closed = true;
            }
        }

        /// <summary>
        /// Opens the message in a popup as a notification. Parameters that are not MessageData do
        /// nothing.
        /// </summary>
        private async Task OnViewMorePageMessage(object param)
        {
            if (param is MessageData messageData)
            {
                await PopupNavigation.Instance.PushAsync(new PageMessagePopup(messageData, NotificationType.Notification));
            }
        }

        /// <summary>
        /// Shows at most one alert at a time. While an alert is open, later calls are dropped, not
        /// queued. Null arguments fall back to the default texts.
        /// </summary>
        private void ShowErrorMessage(string title = null, string message = null, string okButton = null)
        {
            if (_msgErrorTask.IsCompleted)
            {
                _msgErrorTask = DialogServices.DisplayAlertAsync(title ?? DefaultErrorTitle, message ?? DefaultErrorMessage, okButton ?? DefaultErrorOkButton);
            }
        }

        /// <summary>
        /// Shows the loader and clears IsRefreshing. Only the ExecuteBlocking variants use this.
        /// </summary>
        private void ShowLoader()
        {
            DialogServices.ShowLoader(false);
            IsRefreshing = false;
        }

        /// <summary>
        /// Goes back with the fixed arguments shown. It does nothing without a navigation service,
        /// and the returned task is not awaited.
        /// </summary>
        void OnClose(object obj) => NavigationService?.GoBackAsync(null, true, true);

        /// <summary>
        /// Shared start of both initialize paths. It stores the parameters for OnRetry and derives
        /// IsModal and Title from them.
        /// </summary>
        void BeginInitialize(INavigationParameters parameters)
        {
            _parameters = parameters;
            // IsModal is true only when "isModal" holds a bool true. A missing key or any other
            // type gives false.
            IsModal = parameters["isModal"] is bool isModal && isModal;

            // A title already set, for example by a subclass constructor, wins over the "title"
            // parameter.
            if (string.IsNullOrEmpty(Title) && parameters.TryGetValue("title", out string title))
                Title = title;
        }

        /// <summary>
        /// Handler attached in the constructor when culture changes are requested. It passes only
        /// the new culture to the virtual hook.
        /// </summary>
        void CultureChanged(object sender, CultureChangeEventArgs args) => OnCultureChanged(args.NewCulture);

        #endregion
    }
}
